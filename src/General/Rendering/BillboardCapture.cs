/*
 * Renders an object from four horizontal sides into albedo and normal captures, packs them into
 * atlas PNGs and can build a textured billboard object from them. CaptureBillboard checks its
 * inputs, wraps Object in a BillboardTarget and sets State to Setup. From then on, Update and the
 * endCameraRendering callback drive a state machine one step at a time. Setup changes the
 * lighting, and each capture state aims the camera and waits for its render callback to store one
 * frame. SaveTextures and CreateObject then use the stored frames, and TearDown restores lighting
 * and materials before returning to Idle.
 */
#nullable enable
using IXNOREN.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.General.Rendering
{
    internal class BillboardCapture : IXNORENBehaviour
    {
        public int AtlasWidth = 1024;
        public int AtlasHeight = 1024;
        public Material NormalsMaterial = null!;
        public Camera CaptureCamera = null!;
        public Camera PreviewCamera = null!;
        public GameObject Object = null!;
        public string Directory = null!;
        public string Name = null!;
        public bool CreateBillboardObject = false;
        public GameObject BillboardResultHolder = null!;
        public Mesh BillboardMesh = null!;
        public Material BillboardMaterial = null!;
        
        /// <summary>
        /// The current step of the capture; any value other than Idle means a capture is in
        /// progress.
        /// </summary>
        private BillboardCaptureState State = BillboardCaptureState.Idle;
        
        private BillboardTarget Target = null!;
        
        /// <summary>
        /// Lighting values saved by PrepareScene and put back by RestoreScene, so the flat white
        /// ambient light used for capturing does not stay in the scene.
        /// </summary>
        private Color OriginalAmbientLight;
        private AmbientMode OriginalAmbientMode;

        /// <summary>
        /// PrepareCamera sets this once the camera is aimed for the current state, and it is
        /// cleared after one frame is taken. As a result, OnCameraRendered stores one capture per
        /// state and ignores renders that happen before the camera is positioned.
        /// </summary>
        private bool CameraReady;
        
        private bool IsBusy => State != BillboardCaptureState.Idle;
        
        private void Start()
        {
            //We need to listen to when the camera finishes rendering
            RenderPipelineManager.endCameraRendering += OnCameraRendered;
            // Each view fills one quadrant of a 2x2 atlas, so a 1024 x 1024 atlas gives each view
            // a 512 x 512 render target.
            CaptureCamera.targetTexture.width = AtlasWidth / 2;   // So 1024 x 1024 overall, with divided resolution on all 
            CaptureCamera.targetTexture.height = AtlasHeight / 2; // atlas quarters.
            CaptureCamera.targetTexture.format = RenderTextureFormat.ARGB32;
        }
        
        private void Update()
        {
            // Each frame performs at most one step. Setup, SaveTextures, CreateObject and TearDown
            // advance at once, while the capture states wait for the render callback.
            switch (State)
            {
                case BillboardCaptureState.Idle:
                    //Nil!
                    break;
                case BillboardCaptureState.Setup:
                    PrepareScene();
                    NextState();
                    break;
                case BillboardCaptureState.TearDown:
                    RestoreScene();
                    NextState();
                    break;
                case BillboardCaptureState.AlbedoFront:
                case BillboardCaptureState.AlbedoBack:
                case BillboardCaptureState.AlbedoRight:
                case BillboardCaptureState.AlbedoLeft:
                case BillboardCaptureState.NormalFront:
                case BillboardCaptureState.NormalBack:
                case BillboardCaptureState.NormalRight:
                case BillboardCaptureState.NormalLeft:
                    // PrepareCamera runs every frame while in a capture state, re-aiming the
                    // camera until OnCameraRendered takes the frame and advances the state.
                    PrepareCamera();
                    //Handled in callback OnCameraRendered
                    break;
                case BillboardCaptureState.SaveTextures:
                    SaveTextures();
                    NextState();
                    break;
                case BillboardCaptureState.CreateObject:
                    CreateObject();
                    NextState();
                    break;
            }
        }

        /// <summary>
        /// The render pipeline calls this after every camera renders, so it filters down to the
        /// capture camera and to frames taken after PrepareCamera has run.
        /// </summary>
        private void OnCameraRendered(ScriptableRenderContext context, Camera camera)
        {
            if (!CameraReady || camera != CaptureCamera)
                return;

            //Copy rendered camera and resize the copy
            Texture2D Capture = CaptureCamera.targetTexture.Copy(TextureFormat.RGBA32);
            // Scales the copy to one atlas quadrant, which is half of AtlasWidth by half of
            // AtlasHeight.
            Capture = Capture.CopyAndResize(AtlasWidth / 2, AtlasHeight / 2, false);
            
            //Add capture to billboard target textures
            Target.Add(Capture, State);
            
            //We're not ready until further setup
            CameraReady = false;

            // The state advances here rather than in Update, so the next frame's Update prepares
            // the following view.
            NextState();
        }

        /// <summary>
        /// TearDown is the last step and wraps to Idle. Every other state moves to the next enum
        /// value, so the capture order is the declaration order of BillboardCaptureState.
        /// </summary>
        private void NextState()
        {
            if (State == BillboardCaptureState.TearDown)
            {
                State = BillboardCaptureState.Idle;
                return;
            }
            
            State += 1;
        }

        /// <summary>
        /// Starts a capture. With no camera or no object it logs an error and leaves the state
        /// unchanged; otherwise it builds a fresh BillboardTarget, replacing any earlier one, and
        /// enters Setup.
        /// </summary>
        private void CaptureBillboard()
        {
            if(CaptureCamera == null)
            {
                Logger.Error("No capture camera assigned.");
                return;
            }

            if (Object == null)
            {
                Logger.Error("No object selected for billboard.");
                return;
            }

            Target = new BillboardTarget(Object);
            State = BillboardCaptureState.Setup; //This starts the process
        }
        
        /// <summary>
        /// Aborts at any step by restoring lighting and materials and returning to Idle; atlases
        /// already built stay in their fields until the next Setup.
        /// </summary>
        private void Cancel()
        {
            RestoreScene();
            CameraReady = false;
            State = BillboardCaptureState.Idle;
        }
        
        private void PrepareCamera()
        {
            Vector3 Offset = GetOffset();
            // Raises both the camera and its look target by the largest half-extent minus the
            // vertical half-extent, so the view stays level but is centred higher on objects that
            // are wider or deeper than they are tall. Example: extents (2, 1, 0.5) give a lift of
            // 2 - 1 = 1, while an object whose largest extent is along y gets no lift.
            Vector3 AdjustedOffset = new Vector3(0, MathUtils.Max(Target.Bounds.extents) - Target.Bounds.extents.y, 0);
            
            CaptureCamera.transform.position = Target.Bounds.center + Offset + AdjustedOffset;
            CaptureCamera.transform.LookAt(Target.Bounds.center + AdjustedOffset, Vector3.up);
            
            // The preview camera stays at the unlifted position but looks at the lifted point, so
            // it tilts upward whenever a lift applies.
            PreviewCamera.transform.position = Target.Bounds.center + Offset;
            PreviewCamera.transform.LookAt(Target.Bounds.center + AdjustedOffset, Vector3.up);
            
            CameraReady = true;
            
            // Only the normal states switch the target to NormalsMaterial. Albedo states render
            // with whatever materials the target has at that moment, and Target.Restore in
            // RestoreScene undoes the switch.
            switch (State)
            {
                case BillboardCaptureState.NormalFront:
                case BillboardCaptureState.NormalBack:
                case BillboardCaptureState.NormalRight:
                case BillboardCaptureState.NormalLeft:
                    Target.Apply(NormalsMaterial);
                    break;
            }
        }

        /// <summary>
        /// Returns the camera's offset from the bounds centre for the current view: front is +z,
        /// back is -z, right is +x and left is -x.
        /// </summary>
        private Vector3 GetOffset()
        {
            // Orthographic cameras are placed one full bounds size along the view axis, for
            // example 3 units in front for a depth of 3. The framing comes from the
            // orthographicSize set in PrepareScene.
            if (CaptureCamera.orthographic)
            {
                switch (State)
                {
                    case BillboardCaptureState.AlbedoFront:
                    case BillboardCaptureState.NormalFront:
                        return new Vector3(0, 0, Target.Bounds.size.z);
                    case BillboardCaptureState.AlbedoBack:
                    case BillboardCaptureState.NormalBack:
                        return new Vector3(0, 0, -Target.Bounds.size.z);
                    case BillboardCaptureState.AlbedoRight:
                    case BillboardCaptureState.NormalRight:
                        return new Vector3(Target.Bounds.size.x, 0, 0);
                    case BillboardCaptureState.AlbedoLeft:
                    case BillboardCaptureState.NormalLeft:
                        return new Vector3(-Target.Bounds.size.x, 0, 0);
                }
            }
            
            // Perspective distance is the bounds' half-diagonal, scaled by 0.75 and by a 1.1
            // margin, divided by the sine of half the field of view. Example: a half-diagonal of 2
            // with a 60 degree field of view gives 2 * 0.825 / 0.5 = 3.3.
            float Distance = Target.Bounds.extents.magnitude * 0.75f * 1.1f / Mathf.Sin(Mathf.Deg2Rad * CaptureCamera.fieldOfView * 0.5f);
            
            switch (State)
            {
                case BillboardCaptureState.AlbedoFront:
                case BillboardCaptureState.NormalFront:
                    return new Vector3(0, 0, Distance);
                case BillboardCaptureState.AlbedoBack:
                case BillboardCaptureState.NormalBack:
                    return new Vector3(0, 0, -Distance);
                case BillboardCaptureState.AlbedoRight:
                case BillboardCaptureState.NormalRight:
                    return new Vector3(Distance, 0, 0);
                case BillboardCaptureState.AlbedoLeft:
                case BillboardCaptureState.NormalLeft:
                    return new Vector3(-Distance, 0, 0);
            }

            // Reached only for states that are not capture views.
            return Vector3.zero;
        }

        private void PrepareScene()
        {
            OriginalAmbientLight = RenderSettings.ambientLight;
            OriginalAmbientMode = RenderSettings.ambientMode;
            
            // Flat white ambient light gives every side the same lighting in the captures.
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.white;

            if (CaptureCamera.orthographic)
            {
                // orthographicSize is half the view height, so setting it to the largest
                // half-extent fits the object's biggest dimension vertically; with a square render
                // target it also fits horizontally.
                CaptureCamera.orthographicSize = MathUtils.Max(Target.Bounds.extents);
                PreviewCamera.orthographicSize = MathUtils.Max(Target.Bounds.extents);
            }
            
            // Atlases kept from an earlier run are destroyed before a new capture, so they are not
            // left behind when these fields are overwritten.
            if (InternalAlbedoAtlas != null)
            {
                DestroyImmediate(InternalAlbedoAtlas);
                InternalAlbedoAtlas = null;
            }

            if (InternalNormalAtlas != null)
            {
                DestroyImmediate(InternalNormalAtlas);
                InternalNormalAtlas = null;
            }

            if (InternalClipAtlas != null)
            {
                DestroyImmediate(InternalClipAtlas);
                InternalClipAtlas = null;
            }
        }

        private void RestoreScene()
        {
            RenderSettings.ambientLight = OriginalAmbientLight;
            RenderSettings.ambientMode = OriginalAmbientMode;
            
            // Target can still be null if Cancel runs before any capture has been started.
            Target?.Restore();
        }

        /// <summary>
        /// Padded atlases kept from SaveTextures so that CreateObject can assign them to the
        /// billboard material.
        /// </summary>
        private Texture2D? InternalAlbedoAtlas;
        private Texture2D? InternalNormalAtlas;
        private Texture2D? InternalClipAtlas;
        
        /// <summary>
        /// Builds the albedo, clip and normal atlases from the stored captures, then pads them and
        /// saves them as PNGs in Directory. If a build fails, it logs an error and returns, and
        /// Update still advances to the next step.
        /// </summary>
        private void SaveTextures()
        {
            if (Target == null)
                return;

            (Texture2D, Texture2D) AlbedoResult = Target.BuildAlbedoAtlas();
            
            Texture2D? AlbedoAtlas = AlbedoResult.Item1;
            // BuildAlbedoAtlas returns the albedo atlas as its first item and the clip atlas as
            // its second.
            Texture2D ClipAtlas = AlbedoResult.Item2;
            Texture2D? NormalAtlas = Target.BuildNormalAtlas();
            
            if(AlbedoAtlas == null)
            {
                Logger.Error("Failed to generate billboard albedo atlas.");
                return;
            }
            
            if(NormalAtlas == null)
            {
                Logger.Error("Failed to generate billboard normal atlas.");
                return;
            }
            
            //The atlases must be padded with transparency to avoid discontinuity lines when
            //mip textures are enabled (which is by default anyway)
            InternalAlbedoAtlas = AlbedoAtlas.PadTransparentEdges(padding: -1, forBillboards: true);
            InternalNormalAtlas = NormalAtlas.PadTransparentEdges(padding: -1, forBillboards: true);
            
            // The clip atlas is stored without padding, unlike the albedo and normal atlases.
            InternalClipAtlas = ClipAtlas;
            
            // Clamp stops sampling near an atlas edge from wrapping onto the opposite side.
            InternalAlbedoAtlas.wrapMode = TextureWrapMode.Clamp;
            InternalNormalAtlas.wrapMode = TextureWrapMode.Clamp;
            if (InternalClipAtlas != null) InternalClipAtlas.wrapMode = TextureWrapMode.Clamp;
            
            InternalAlbedoAtlas.SavePng(Directory, Name + "_AlbedoBillboardAtlas");
            InternalNormalAtlas.SavePng(Directory, Name + "_NormalBillboardAtlas");
            InternalClipAtlas.SavePng(Directory, Name + "_ClipBillboardAtlas");
            
            // The unpadded atlases are destroyed after the padded versions have been saved.
            DestroyImmediate(AlbedoAtlas);
            DestroyImmediate(NormalAtlas);
        }
        
        /// <summary>
        /// Does nothing unless CreateBillboardObject is set and both a mesh and a material are
        /// assigned.
        /// </summary>
        private void CreateObject()
        {
            if (!CreateBillboardObject)
                return;
            
            if (BillboardMesh == null)
            {
                Logger.Error("Unable to create billboard object. No mesh specified.");
                return;
            }

            if (BillboardMaterial == null)
            {
                Logger.Error("Unable to create billboard object. No material specified.");
                return;
            }
            
            GameObject Holder = new GameObject(Name + "Billboard");
            Holder.transform.parent = BillboardResultHolder.transform;
            // The mesh is stretched by the captured object's size on each axis.
            Holder.transform.localScale = new Vector3(Target.Bounds.size.x, Target.Bounds.size.y, Target.Bounds.size.z);
            MeshFilter Ml = Holder.AddComponent<MeshFilter>();
            Renderer Rr = Holder.AddComponent<MeshRenderer>();
            Ml.sharedMesh = BillboardMesh;
            // The atlas textures are set on a copy of the material, so BillboardMaterial itself is
            // not modified.
            Rr.material = Instantiate(BillboardMaterial);
            Rr.material.SetTexture("_AlbedoAtlas", InternalAlbedoAtlas);
            Rr.material.SetTexture("_NormalAtlas", InternalNormalAtlas);
            Rr.material.SetTexture("_ClipAtlas", InternalClipAtlas);
        }
    }
}
