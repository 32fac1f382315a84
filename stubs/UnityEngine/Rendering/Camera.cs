// Stand-in for UnityEngine.Camera (the Unity engine is not on this machine): Camera.main and screen/viewport/world conversions by real projection maths.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();
        static Camera() => Engine.OnReset(enabledCameras.Clear);

        const float nearClipPlane = 0.3f;

        float orthographicSizeValue = 5f;
        bool orthographicValue = true;   // a 2D game's camera
        float fieldOfViewValue = 60f;
        Color backgroundColorValue = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        void OnEnable() { if (!enabledCameras.Contains(this)) enabledCameras.Add(this); }
        void OnDisable() => enabledCameras.Remove(this);

        // The first enabled camera tagged "MainCamera" in the loaded scenes.
        public static Camera main
        {
            get
            {
                foreach (Camera c in enabledCameras)
                    if (c && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get => orthographicValue; set => orthographicValue = value; }
        public float orthographicSize { get => orthographicSizeValue; set => orthographicSizeValue = value; }
        public float fieldOfView { get => fieldOfViewValue; set => fieldOfViewValue = value; }
        public Color backgroundColor { get => backgroundColorValue; set => backgroundColorValue = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // Half the visible height at a distance in front of the camera.
        float HalfHeight(float distance) => orthographicValue ? orthographicSizeValue : distance * (float)Math.Tan(fieldOfViewValue * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half * aspect, (position.y * 2f - 1f) * half, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / (half * aspect) + 1f) * 0.5f, (local.y / half + 1f) * 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        // A ray from the near plane through the screen point: along the view direction when orthographic, from the eye otherwise.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographicValue ? transform.forward : origin - transform.position);
        }
    }
}
