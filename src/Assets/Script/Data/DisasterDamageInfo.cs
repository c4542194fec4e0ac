/*
 * Floating damage number with three chained phases. It rises from beginY to endY at raiseSpeed,
 * stays for stayTime, then fades from beginAlpha toward endAlpha at fadeSpeed and deactivates its
 * GameObject. Update runs at most one phase per frame, and only while TimeManager reports GAME_ON,
 * using its deltaTime, so pausing freezes the number. Reset restores position, alpha and timer so
 * a hidden instance can be reused, and PlayDamage sets the text and starts the rise.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Manager;

namespace Assets.Script.Data
{
    public class DisasterDamageInfo : MonoBehaviour
    {
        private Text _text = null;
        /// <summary>
        /// Creates and styles the Text component on first read; later reads return that same
        /// component.
        /// </summary>
        public Text text
        {
            get
            {
                if (_text == null)
                {
                    _text = gameObject.AddComponent<Text>();
                    _text.font = WorldManager.Instance.font;
                    _text.fontSize = 60;
                    _text.fontStyle = FontStyle.Bold;
                    _text.horizontalOverflow = HorizontalWrapMode.Overflow;
                    _text.verticalOverflow = VerticalWrapMode.Overflow;
                    _text.color = Color.yellow;
                    _text.alignment = TextAnchor.MiddleCenter;
                    _text.rectTransform.sizeDelta = new Vector2(160, 160);
                }
                return _text;
            }
        }

        public float stayTime = 1f;
        public float beginAlpha = 1f;
        public float endAlpha = 0f;
        public float fadeSpeed = 10f;
        public float beginY = 0f;
        public float endY = 10f;
        public float raiseSpeed = 3f;

        private float _stayLeftTime = 10f;
        private bool _raise = false;
        private bool _stay = false;
        private bool _fade = false;

        public void Reset()
        {
            _raise = false;
            _stay = false;
            _fade = false;

            Vector3 pos = transform.localPosition;
            pos.y = beginY;
            transform.localPosition = pos;
            _stayLeftTime = stayTime;

            Color c = text.color;
            c.a = beginAlpha;
            text.color = c;
        }

        public void PlayDamage(long damage)
        {
            // This reads the backing field, so the text property must have been read first (Reset
            // does so). Example: damage 250 shows as "-250".
            _text.text = string.Format("-{0}", damage);
            BeginRaise();
        }

        public void Update()
        {
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
            {
                return;
            }
            if (_raise)
            {
                OnRaise();
                return;
            }
            if (_stay)
            {
                OnStay();
                return;
            }
            if (_fade)
            {
                OnFade();
                return;
            }
        }

        private void BeginRaise()
        {
            _raise = true;

            Vector3 pos = transform.localPosition;
            pos.y = beginY;
            transform.localPosition = pos;
        }

        private void OnRaise()
        {
            Vector3 pos = transform.localPosition;
            pos.y += raiseSpeed * TimeManager.Instance.deltaTime;
            // A step that reaches endY is not applied; EndRaise snaps to endY exactly instead.
            // Example: y 9.5, raiseSpeed 3, deltaTime 0.2 gives 10.1, which becomes 10.
            if (pos.y >= endY)
            {
                EndRaise();
                return;
            }
            transform.localPosition = pos;
        }

        private void EndRaise()
        {
            Vector3 pos = transform.localPosition;
            pos.y = endY;
            transform.localPosition = pos;
            _raise = false;

            BeginStay();
        }

        private void BeginStay()
        {
            _stay = true;
            // The timer restarts from stayTime on every stay, whatever Reset left in it.
            _stayLeftTime = stayTime;
        }

        private void OnStay()
        {
            _stayLeftTime -= TimeManager.Instance.deltaTime;
            if (_stayLeftTime <= 0.0f)
            {
                EndStay();
                return;
            }
        }

        private void EndStay()
        {
            _stayLeftTime = 0;
            _stay = false;

            BeginFade();
        }

        private void BeginFade()
        {
            _fade = true;

            // Alpha jumps back to beginAlpha when the fade starts, whatever it was before.
            Color color = _text.color;
            color.a = beginAlpha;
            text.color = color;
        }

        private void OnFade()
        {
            Color color = _text.color;
            float alpha = color.a;
            alpha -= fadeSpeed * TimeManager.Instance.deltaTime;
            // Example: alpha 0.1, fadeSpeed 10, deltaTime 0.02 gives -0.1, so EndFade sets alpha
            // to endAlpha 0 and hides the object.
            if (alpha <= endAlpha)
            {
                EndFade();
                return;
            }
            color.a = alpha;
            text.color = color;
        }

        private void EndFade()
        {
            Color color = _text.color;
            color.a = endAlpha;
            text.color = color;

            _fade = false;

            gameObject.SetActive(false);
        }
    }
}
