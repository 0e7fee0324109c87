/*
 * Polls input every frame into public reading fields, which the static properties expose through
 * the singleton instance. Axis values come from Unity's Input axes and are replaced by the
 * on-screen joystick when it is enabled and live. Touches are filtered by TouchOverride and by UI
 * hits, then sorted into left and right screen halves to set held and just-began flags; drag delta
 * and position come from the first touch only. Every touch reading is cleared at the start of each
 * pass, so it describes just the current frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GarnoNo
{
    public class InputManager : MonoSingleton<InputManager>
    {
        /// <summary>
        /// Return true to make InputManager ignore a touch at that screen position.
        /// </summary>
        public delegate bool TouchOverrideCheck(Vector2 touchPos);

        [Header("Input Toggles")]
        public bool IsScreenJoystickActive;
        public OnScreenJoystick OnScreenJoystick;

        [Header("Axis Toggles")]
        public bool IsHorizontalActive = true;
        public bool IsVerticalActive = true;

        [Header("Input Values")]
        public float HorizontalReading;
        public float VerticalReading;

        [Space(5)]
        public float HorizontalRawReading;
        public float VerticalRawReading;

        [Header("Touch Area Values")]
        public bool LeftSideTouchingReading;
        public bool RightSideTouchingReading;
        public bool LeftSideTouchDownReading;
        public bool RightSideTouchDownReading;
        public Vector2 DragDeltaReading;
        public Vector2 TouchPosReading;
        public TouchOverrideCheck TouchOverride;
        private Vector2 previousMousePos;

        public static float Horizontal
        {
            get { return MonoSingleton<InputManager>.Instance.HorizontalReading; }
        }

        public static float Vertical
        {
            get { return MonoSingleton<InputManager>.Instance.VerticalReading; }
        }

        public static float HorizontalRaw
        {
            get { return MonoSingleton<InputManager>.Instance.HorizontalRawReading; }
        }

        public static float VerticalRaw
        {
            get { return MonoSingleton<InputManager>.Instance.VerticalRawReading; }
        }

        public static bool LeftSideTouching
        {
            get { return MonoSingleton<InputManager>.Instance.LeftSideTouchingReading; }
        }

        public static bool RightSideTouching
        {
            get { return MonoSingleton<InputManager>.Instance.RightSideTouchingReading; }
        }

        public static bool LeftSideTouchDown
        {
            get { return MonoSingleton<InputManager>.Instance.LeftSideTouchDownReading; }
        }

        public static bool RightSideTouchDown
        {
            get { return MonoSingleton<InputManager>.Instance.RightSideTouchDownReading; }
        }

        public static bool ScreenTouchDown
        {
            get { return LeftSideTouchDown || RightSideTouchDown; }
        }

        public static bool ScreenTouching
        {
            get { return LeftSideTouching || RightSideTouching; }
        }

        public static Vector2 DragDelta
        {
            get { return MonoSingleton<InputManager>.Instance.DragDeltaReading; }
        }

        public static Vector2 TouchPos
        {
            get
            {
                return MonoSingleton<InputManager>.Instance.TouchPosReading;
            }
        }

        /// <summary>
        /// Touch position as a fraction of screen size: (540,960) on a 1080×1920 screen gives
        /// (0.5,0.5). It is zero when there is no usable touch.
        /// </summary>
        public static Vector2 TouchPosRate
        {
            get
            {
                Vector2 v2 = TouchPos;
                v2.x /= Screen.width;
                v2.y /= Screen.height;
                return v2;
            }
        }

        /// <summary>
        /// The joystick also counts as available while IsSmoothing is true, not only while
        /// IsJoystickActive is.
        /// </summary>
        private bool IsScreenJoystickAvailable
        {
            get
            {
                return OnScreenJoystick != null &&
                       (OnScreenJoystick.IsJoystickActive || OnScreenJoystick.IsSmoothing);
            }
        }

        protected void Awake()
        {
            
        }

        // Use this for initialization
        void Start()
        {
            RightSideTouchingReading =
                LeftSideTouchingReading =
                    RightSideTouchDownReading =
                        LeftSideTouchDownReading = false;

            // InputReset clears the down flags once the first frame has finished rendering.
            StartCoroutine(InputReset());
        }

        private IEnumerator InputReset()
        {
            yield return new WaitForEndOfFrame();
            RightSideTouchDownReading =
                LeftSideTouchDownReading = false;
        }

        // Update is called once per frame
        void Update()
        {
            HandleHorizontalVerticalInput();
            HandleRightLeftSideTouch();
        }

        /// <summary>
        /// A disabled axis is not written, so its readings keep whatever value they last held.
        /// </summary>
        private void HandleHorizontalVerticalInput()
        {
            if (IsHorizontalActive)
            {
                HorizontalReading = Input.GetAxis("Horizontal");
                HorizontalRawReading = Input.GetAxisRaw("Horizontal");

                // Input axes are read first and then overwritten, so the joystick wins whenever it
                // is available.
                if (IsScreenJoystickActive && IsScreenJoystickAvailable)
                {
                    HorizontalReading = OnScreenJoystick.Horizontal;
                    HorizontalRawReading = OnScreenJoystick.HorizontalRaw;
                }
            }

            if (IsVerticalActive)
            {
                VerticalReading = Input.GetAxis("Vertical");
                VerticalRawReading = Input.GetAxisRaw("Vertical");

                if (IsScreenJoystickActive && IsScreenJoystickAvailable)
                {
                    VerticalReading = OnScreenJoystick.Vertical;
                    VerticalRawReading = OnScreenJoystick.VerticalRaw;
                }
            }
        }

        private void HandleRightLeftSideTouch()
        {
            // Cleared every frame, so a flag set by a touch lasts only for the frame in which it
            // was seen.
            RightSideTouchingReading =
                LeftSideTouchingReading =
                    RightSideTouchDownReading =
                        LeftSideTouchDownReading = false;

            DragDeltaReading = Vector2.zero;
            TouchPosReading = Vector2.zero;

            if (Input.touchCount > 0)
            {
                float screenWidth = Screen.width;

                foreach (Touch t in Input.touches)
                {
                    // Touches claimed by TouchOverride or lying over a UI element count toward
                    // neither side.
                    if(TouchOverride != null && TouchOverride.Invoke(t.position))
                        continue;

                    if(EventSystem.current.IsPointerOverGameObject(t.fingerId))
                        continue;

                    // Exactly half width counts as left: x 540 on a 1080-wide screen gives 0.5,
                    // which is not above 0.5.
                    float screen = (t.position.x / screenWidth);

                    if (screen > 0.5f)
                    {
                        RightSideTouchingReading = true;
                        // Any touch beginning on a side sets that side's down flag.
                        RightSideTouchDownReading |= t.phase == TouchPhase.Began;
                    }
                    else
                    {
                        LeftSideTouchingReading = true;
                        LeftSideTouchDownReading |= t.phase == TouchPhase.Began;
                    }
                }  
                 
                // The first touch is taken even if the loop skipped it, so it is checked again
                // here; if it is filtered out, drag delta and position stay zero.
                var mainTouch = Input.touches[0];

                if(TouchOverride != null && TouchOverride.Invoke(mainTouch.position))
                    return;

                if(EventSystem.current.IsPointerOverGameObject(mainTouch.fingerId))
                    return;

                DragDeltaReading = mainTouch.deltaPosition;
                TouchPosReading = mainTouch.position;
            }
        }
    }
}
