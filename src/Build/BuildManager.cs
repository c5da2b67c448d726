using UnityEngine;
using System.Linq;
using System.Diagnostics;
using System;
using IXNOREN.General.Rendering;
using Stopwatch = System.Diagnostics.Stopwatch;
using IXNOREN.Utils;
using IXNOREN.Input;
using IXNOREN.Entities;

namespace IXNOREN.Build
{
    [JetBrains.Annotations.UsedImplicitly(JetBrains.Annotations.ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature)]
    public sealed class BuildEvents
    {
        /// <summary>
        /// Raised only after the entity has spawned and the recipe has been consumed.
        /// </summary>
        public delegate void OnBuildableBuilt(string buildableId, Guid entityInstanceGuid, Vector3 position); 
        public event OnBuildableBuilt BuildableBuiltEvent;
        public void TriggerOnBuildableBuilt(string buildableId, Guid entityInstanceGuid, Vector3 position) { BuildableBuiltEvent?.Invoke(buildableId, entityInstanceGuid, position); }

        public delegate void OnBuildableBuildFailed(string buildableId, Vector3 position);
        public event OnBuildableBuildFailed BuildableBuildFailedEvent;
        /// <summary>
        /// Raised for missing materials, failed item removal or a spawn exception alike.
        /// </summary>
        public void TriggerOnBuildableBuildFailed(string buildableId, Vector3 position) { BuildableBuildFailedEvent?.Invoke(buildableId, position); }
        

        public delegate void OnBuildableDestroyed(string id, Vector3 position, Quaternion rotation, Bounds? bounds);
        public event OnBuildableDestroyed BuildableDestroyedEvent;
        public void TriggerOnBuildableDestroyed(string id, Vector3 position, Quaternion rotation, Bounds? bounds) { BuildableDestroyedEvent?.Invoke(id, position, rotation, bounds); }
    }

    /// <summary>
    /// Manages the current Buildable Preview and deals with interaction with the world for buildables.
    /// </summary>
    public sealed class BuildManager : IXNORENBehaviour, ISystemManager
    {
        /// <summary>
        /// Must match BuildableTargetSystem's BuildableLayer.
        /// </summary>
        const int BuildableLayer = 7;

        public bool IsReady => true;

        public BuildableTargetSystem TargetSystem { get; private set; }

        public BuildEvents Events { get; } = new BuildEvents();
        
        private GameObject Preview { get; set; }

        public string PreviewId { get; private set; }

        public BuildableDictionary BuildableDescriptors {get;} = new BuildableDictionary();

        #region SMC
        
        public bool Initialize()
        {
            TargetSystem = new BuildableTargetSystem(this);

            return true;
        }

        public void PostInitialize()
        {
            // Descriptors are built from the entity dictionary, so it must be ready by
            // PostInitialize.
            BuildableDescriptors.Populate(Systems.Entities.EntityDictionary);
        }

        public bool Shutdown()
        {
            return true;
        }
        #endregion
        
        /// <summary>
        /// Destroys the buildable instance with the provided GO
        /// </summary>
        /// <param name="go"></param>
        public void DestroyBuildable(GameObject go)
        {
            // Non-buildables are ignored, so this cannot remove arbitrary scene objects.
            if(!IsBuildable(go))
            {
                return;
            }
            // Note: Game Objects for entities are parented to Entity.cs which should always have an attached guid, so usage of Component GetComponentInParent<Entity.cs>() would work as well.

            Entity entity = go.GetComponent<Entity>();
            if(entity != null)
            {
                // Entities go through the entity system so its bookkeeping stays consistent; plain
                // objects are destroyed directly.
                GameManager.Instance.Entities.DestroyEntity(entity.InstanceGuid);
                return;
            }

            UnityEngine.Object.Destroy(go);
        }

        /// <summary>
        /// Destroys the current target buildable
        /// </summary>
        public void DestroyTarget()
        {//Get from the target system
            // A null target gives a null object, which DestroyBuildable ignores.
            GameObject go = this.TargetSystem.Target.BuildableGo;
            Systems.Build.DestroyBuildable(go);

            //Clear target
            TargetSystem.Target.Clear();
        }

        /// <summary>
        /// Tries to build the buildable at the given position and rotation
        /// </summary>
        public bool TryCreateBuildable(string buildableId, Vector3 position, Quaternion rotation)
        {
            // Despite its name, CreatePreview performs the actual build, including paying the
            // cost.
            if(CreatePreview(buildableId, position, rotation, out Guid entityInstanceGuid))
            {
                Events.TriggerOnBuildableBuilt(buildableId, entityInstanceGuid, position);
                return true;
            }
            else
            {
                Events.TriggerOnBuildableBuildFailed(buildableId, position);
                return false;
            }            
        }

        /// <summary>
        /// Checks and consumes the recipe if one is assigned, then spawns the buildable entity at the given position/rotation.
        /// </summary>
        private bool CreatePreview(string buildableId, Vector3 Position, Quaternion Rotation, out Guid entityInstanceGuid)
        {
            entityInstanceGuid = Guid.Empty;

            BuildableDescriptor sharedDescriptor = this.BuildableDescriptors.GetSharedDescriptor(buildableId);
            // Recipe-free buildables skip both the check and the consumption.
            if(sharedDescriptor.Recipe != null)
            {//Check recipe if one is assigned
                // Requirements are checked again at build time, since inventory may change after
                // the preview was validated.
                if(!sharedDescriptor.Recipe.AreRecipeRequirementsMet(Systems.PlayerData.Player))
                {
                    return false;
                }

                //Consume recipe items if present
                if(!Systems.Items.TryDestroyItemsInInventory(Systems.PlayerData.Player.Inventory, sharedDescriptor.Recipe.GetRecipeItemInputAsList()))
                {
                    return false;
                }
            }

            try
            {
                Entity entity = GameManager.Instance.Entities.SpawnEntity(buildableId, Position, Rotation, Vector3.one);
                entityInstanceGuid = entity.InstanceGuid; 
                // Added right after spawning so destroying the piece can return its cost.
                entity.gameObject.AddComponent<RefundRecipeOnDestruction>();
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogError("Caught exception in BuildManager.CreatePreview");
                UnityEngine.Debug.LogException(e);
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Shows the preview for the current build config.
        /// </summary>
        public void ShowPreview(BuildablePreview preview)
        {
            // A missing preview or instance hides the old preview instead of showing stale state.
            if(preview?.PreviewInstance == null)
            {//No preview
                HidePreview();
                return;
            }

            var descriptor = Preview?.GetComponent<BuildableDescriptor>();
            // Swaps the instance only when the descriptor name changes, so a preview is not re-set
            // up every frame.
            if(descriptor == null || !string.Equals(descriptor.Name, preview.Name))
            {//descriptor changed from current, change it
                Preview = preview.PreviewInstance;

                //No collider for preview
                UnityEngine.Object.Destroy(this.Preview.GetComponent<Collider>());
            }

            Preview.SetActive(true);
            // preview is known non-null here, so ?. has no effect.
            PreviewId = preview?.Id;

            //Set position/rotation
            Preview.transform.position = preview.Position;
            Preview.transform.rotation = preview.Rotation;

            //Change color according to available position
            if(preview.ValidPosition)
            {
                OutlineRenderer.CascadeOutlineChange(Preview, Colors.BuildablePreviewValidOutlineColor);
            }
            else
            {
                OutlineRenderer.CascadeOutlineChange(Preview, Colors.BuildablePreviewInvalidOutlineColor);
            }
        }

        /// <summary>
        /// Hides the preview without destroying its information entirely.
        /// </summary>
        public void HidePreview()
        {//Disable preview instance
            // Keeps the instance so ShowPreview can reactivate it without re-creating it.
            Preview?.SetActive(false);
        }

        /// <summary>
        /// Clears the preview reference
        /// </summary>
        public void ClearPreview()
        {
            Preview = null;
            PreviewId = null;
        }        

        /// <summary>
        /// Checks if a GameObject is or is on top of a BuildableReference
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public bool IsBuildable(GameObject go)
        {
            if(go == null)
            {
                return false;
            }

            // Layer match alone counts, even with no BuildableReference in its parents.
            if(go.layer == BuildableLayer)
            {
                return true;
            }
            return this.GetBuildableReferenceFor(go).Item1 != null;
        }

        /// <summary>
        /// Returns a reference and gameobject where 'go' is attached to.  Can be itself, a child of itself, or a parent gameobject that we still count as 'go'
        /// </summary>
        public (BuildableReference, GameObject) GetBuildableReferenceFor(GameObject go)
        {
            if(go == null)
            {
                return (null, null);
            }

            // Searches itself and its parents, including inactive ones, so child colliders resolve
            // to the buildable root.
            BuildableReference result = go.GetComponentInParent<BuildableReference>(true);
            return (result, result?.gameObject);
        }
    }
}
