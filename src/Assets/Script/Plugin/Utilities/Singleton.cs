/*
 * Lazily creates one shared T with new T() when Instance or GetInstance is first read.
 */
namespace Assets.Script.Plugin.Utilities
{
    /// <summary>Plain-class singleton: the one T is created on first use.</summary>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// SaveLoadManager reads this field by name through reflection, so renaming it stops
        /// singletons from being found for saving.
        /// </summary>
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new T();
                }
                return s_instance;
            }
        }

        public static T GetInstance()
        {
            return Instance;
        }
    }
}
