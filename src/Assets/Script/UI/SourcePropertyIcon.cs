/*
 * Holds an image reference plus an integer type and a float density for one icon; both properties
 * store and return their backing fields with no checks or side effects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class SourcePropertyIcon : MonoBehaviour
    {
        public Image image;

        private int m_type;
        private float m_density;

        public int IconType
        {
            set
            {
                m_type = value;
            }
            get
            {
                return m_type;
            }
        }

        public float Density
        {
            get
            {
                return m_density;
            }
            set
            {
                m_density = value;
            }
        }
    }
}
