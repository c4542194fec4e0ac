/*
 * Toggles a hint fog by animating a float named "scale" on the fog object's material between 0 and
 * _targetScale over _expansionTime seconds. Each DisplayHintFog call flips the direction and arms
 * the animation. Update then advances the value every frame until it reaches its end point and
 * writes it to the material.
 */
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.TestScripts
{
    public class Test_HintFog : MonoBehaviour
    {
        [SerializeField]
        private GameObject _fogObj;
        [SerializeField]
        private float _expansionTime = 1.0f;
        [SerializeField]
        private float _targetScale = 1.0f;

        private Material _mat;
        private bool _isFogOn;
        private bool _isFogExpanding;
        private float _scaleSpeed;
        private float _currentScale;

        private void Start()
        {
            MeshRenderer m = _fogObj.GetComponent<MeshRenderer>();
            // Reading MeshRenderer.material gives this renderer its own material instance, so the
            // scale changes affect only this fog object.
            _mat = m.material;

            this._isFogOn = false;
            this._isFogExpanding = false;
            this._scaleSpeed = 0.0f;
            this._currentScale = 0.0f;
        }

        private void Update()
        {
            this._OnExpandHintFog();
        }

        public void DisplayHintFog()
        {
            if (!this._isFogOn)
            {
                this._ScaleHintFogToTarget(this._targetScale);
                this._isFogOn = true;
            }
            else
            {
                this._ScaleHintFogToTarget(0.0f);
                this._isFogOn = false;
            }
        }

        /// <summary>
        /// For example, with a target of 1 and an expansion time of 2, the speed is 0.5 per second
        /// and the scale takes 2 seconds to grow from 0. Toggling partway through reverses the
        /// direction from the current scale, so the fog does not restart from either end.
        /// </summary>
        private void _ScaleHintFogToTarget(float targetScale)
        {
            if (targetScale > this._currentScale)
            {
                this._scaleSpeed = targetScale / this._expansionTime;
            }
            else
            {
                // The shrink rate is based on _targetScale rather than the argument, so shrinking
                // from full size to 0 also takes _expansionTime seconds.
                this._scaleSpeed = -1.0f * this._targetScale / this._expansionTime;
            }

            this._isFogExpanding = true;
        }

        private void _OnExpandHintFog()
        {
            if (!this._isFogExpanding)
            {
                return;
            }

            this._currentScale += this._scaleSpeed * Time.deltaTime;
            // The growing case stops once the scale reaches the target and clamps it there. The
            // shrinking case stops only after the scale has gone below 0 and then clamps it to 0.
            if (this._scaleSpeed > 0.0f && this._currentScale >= this._targetScale)
            {
                this._currentScale = this._targetScale;
                this._isFogExpanding = false;
                this._scaleSpeed = 0.0f;
            }
            else if (this._scaleSpeed < 0.0f && this._currentScale < 0.0f)
            {
                this._currentScale = 0.0f;
                this._isFogExpanding = false;
                this._scaleSpeed = 0.0f;
            }

            // The clamped end value is written in the same frame the animation stops, so the
            // material ends exactly at 0 or the target.
            this._mat.SetFloat("scale", this._currentScale);
        }
    }
}
