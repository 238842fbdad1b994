// Stand-in for Unity UI's Slider (UnityEngine.UI), written for PeakSuite's callers.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A value between minValue and maxValue. Setting value clamps it (and rounds it with
    /// wholeNumbers), and calls the onValueChanged listeners when it changed;
    /// SetValueWithoutNotify does the same without calling them. The fill and handle follow the
    /// value through their anchors, as in Unity.
    /// </summary>
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;
        private RectTransform m_FillRect;
        private RectTransform m_HandleRect;
        private Direction m_Direction = Direction.LeftToRight;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public RectTransform fillRect
        {
            get => m_FillRect;
            set
            {
                m_FillRect = value;
                UpdateVisuals();
            }
        }

        public RectTransform handleRect
        {
            get => m_HandleRect;
            set
            {
                m_HandleRect = value;
                UpdateVisuals();
            }
        }

        public Direction direction
        {
            get => m_Direction;
            set
            {
                m_Direction = value;
                UpdateVisuals();
            }
        }

        // As in Unity, changing the range or wholeNumbers re-applies the value (notifying if it moves).
        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value)
                {
                    return;
                }

                m_MinValue = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value)
                {
                    return;
                }

                m_MaxValue = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value)
                {
                    return;
                }

                m_WholeNumbers = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        /// <summary>The value as a fraction of the range (0 when the range is empty).</summary>
        private float NormalizedValue =>
            maxValue == minValue ? 0f : Mathf.Clamp((value - minValue) / (maxValue - minValue), 0f, 1f);

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }

            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        private void UpdateVisuals()
        {
            bool horizontal = direction == Direction.LeftToRight || direction == Direction.RightToLeft;
            bool reverse = direction == Direction.RightToLeft || direction == Direction.TopToBottom;
            float fraction = NormalizedValue;
            float start = reverse ? 1f - fraction : 0f;
            float end = reverse ? 1f : fraction;
            float at = reverse ? 1f - fraction : fraction;

            // Along the slider's axis the fill spans start..end and the handle sits at the value;
            // across it both fill the whole height (or width).
            if (m_FillRect != null)
            {
                m_FillRect.anchorMin = horizontal ? new Vector2(start, 0f) : new Vector2(0f, start);
                m_FillRect.anchorMax = horizontal ? new Vector2(end, 1f) : new Vector2(1f, end);
            }

            if (m_HandleRect != null)
            {
                m_HandleRect.anchorMin = horizontal ? new Vector2(at, 0f) : new Vector2(0f, at);
                m_HandleRect.anchorMax = horizontal ? new Vector2(at, 1f) : new Vector2(1f, at);
            }
        }
    }
}
