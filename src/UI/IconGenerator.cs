/*
 * Base for tools that render prefabs one at a time through a camera and save each frame as an
 * icon. OnGenerate asks the subclass to fill ToRender. Update then instantiates the first prefab
 * as Target, and on a later Update aims the camera and scales the light. When Camera finishes
 * rendering, OnCameraRendered hands its target texture to SaveScreen, destroys Target and restores
 * the light. This repeats until the list is empty.
 */
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.UI
{
    public abstract class IconGenerator : IXNORENBehaviour
    {
        public Camera Camera;
        public Light  LightSource;
        public float  CameraDistanceModifier = 1f;
        public Vector3 CameraOffset = new(0.75f, 0.5f, 1.0f);
        public float  LightIntensityModifier = 1f;

        protected bool ReadyToGenerate = false;
        /// <summary>
        /// Set by OrientateCamera, so a frame rendered before the camera is aimed is not saved.
        /// </summary>
        protected bool CameraReady { get; set; }

        protected List<GameObject> ToRender { get; set; } = new();

        protected GameObject Target { get; set; } = null;

        protected abstract string AdditionalGenerateInfo { get; }

        protected abstract void PopulateRenderList();
        protected abstract void SaveScreen(RenderTexture renderTexture);


        protected bool DestroyTargetWhenDone = true;


        protected virtual void Awake()
        {
            RenderPipelineManager.endCameraRendering += OnCameraRendered;
        }

        protected virtual void Update()
        {
            if( Target == null )
            {
                SelectNextTarget();
                return;
            }

            OrientateCamera();
        }

        public void OnGenerate()
        {
            // Generation starts only when idle: a non-empty or null list, or a live Target, makes
            // this a no-op.
            if( ToRender?.Count != 0 || Target != null )
                return;

            PopulateRenderList();
        }

        protected virtual void SelectNextTarget()
        {
            if( ToRender.Count == 0 )
                return;

            // Takes prefabs in list order and removes each one, so every prefab is rendered once.
            Target = Instantiate(ToRender[0]);
            ToRender.RemoveAt(0);
        }

        protected virtual void OrientateCamera()
        {
            // A "CameraAttachPoint" tag on the target sets the camera pose directly and skips the
            // computed offset.
            var targetTag = Target.GetTag("CameraAttachPoint");

            if( targetTag != null )
            {
                Camera.transform.position = targetTag.transform.position;
                Camera.transform.rotation = targetTag.transform.rotation;
            }
            else
            {
                var offset = CameraOffset;

                if( ShouldFlipZ() )
                {
                    // Negating x and z mirrors the offset to the target's other side. The default
                    // (0.75, 0.5, 1.0) becomes (-0.75, 0.5, -1.0).
                    offset.z = -offset.z;
                    offset.x = -offset.x;
                }

                CameraUtils.FocusCameraOn(Camera, Target, offset, 1f, CameraDistanceModifier, true);
            }

            // Scaled here and divided back after the capture, so a modifier of 2 lights the icon
            // at double intensity only while that target renders.
            LightSource.intensity *= LightIntensityModifier;

            CameraReady = true;
        }

        protected virtual bool ShouldFlipZ()
        {
            return false;
        }

        protected virtual void OnCameraRendered( ScriptableRenderContext context, Camera camera )
        {
            // endCameraRendering fires for every camera, so only this generator's camera with an
            // aimed target is captured.
            if( camera != Camera || Target == null || !CameraReady )
                return;
            
            if( Camera.targetTexture != null )
                SaveScreen(Camera.targetTexture);
            else
                Debug.LogError("Camera is missing a Render Texture! Unable to generate Icons without one.");

            // The target is destroyed even when no texture was saved, so the queue keeps moving.
            DestroyImmediate(Target);
            CameraReady = false;
            Target = null;

            LightSource.intensity /= LightIntensityModifier;
        }
    }
}
