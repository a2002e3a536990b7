// Stand-in for UnityStandardAssets.CrossPlatformInput: a joystick whose knob follows the pointer
// within its movement range and feeds the virtual axes, which return to 0 on release.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        internal static void SetAxis(string name, float value) { axes[name] = value; }
    }

    public class Joystick : MonoBehaviour
    {
        public int MovementRange = 100;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";
        Vector3 startPos;

        void OnEnable() { startPos = transform.position; }

        void UpdateAxes(Vector3 delta)
        {
            CrossPlatformInputManager.SetAxis(horizontalAxisName, delta.x / MovementRange);
            CrossPlatformInputManager.SetAxis(verticalAxisName, delta.y / MovementRange);
        }

        public void DownFix(PointerEventData data) { DragFix(data); }

        public void DragFix(PointerEventData data)
        {
            // Each axis is clamped on its own, so a diagonal pull can reach 1 on both axes; the
            // Standard Assets joystick also limits the knob's offset length to MovementRange.
            Vector3 delta = new Vector3(Mathf.Clamp(data.position.x - startPos.x, -MovementRange, MovementRange), Mathf.Clamp(data.position.y - startPos.y, -MovementRange, MovementRange), 0f);
            transform.position = startPos + delta;
            UpdateAxes(delta);
        }

        public void UpFix(PointerEventData data)
        {
            transform.position = startPos;
            UpdateAxes(Vector3.zero);
        }
    }
}
