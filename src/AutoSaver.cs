using System.Collections.Generic;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;
using IXNOREN.World;
using IXNOREN.World.Terraform;

namespace IXNOREN
{
  /// <summary>
  /// Behaviour that automatically triggers saves based on a number of criteria.
  /// </summary>
  public sealed class AutoSaver : IXNORENBehaviour
  {
    /// <summary>
    /// Auto saves run at most once per 15 second throttle window, so a burst of terrain edits
    /// becomes one save.
    /// </summary>
    public override bool ShouldThrottle => true;
    public override float ThrottleWait => 15.0f;
    
    bool RequiresSave;
    bool IsRegistered;
    
    /// <summary>
    /// Registration is retried every frame until the scene is ready, and only then does saving
    /// start.
    /// </summary>
    void Update()
    {
      RegisterEvents();

      // Don't check conditions unless throttle wait has expired
      if (IsThrottled()) return;
      
      if (RequiresSave)
      {
        Systems.Saves.SaveGame(SaveAction.Runtime);
        RequiresSave = false;
      }
    }

    void RegisterEvents()
    {
      // The registered flag keeps the terraform handler from being subscribed more than once.
      if (IsRegistered) return;
      if (!SceneReady()) return;
      
      Systems.World.Events.TerraformEvent += OnTerraformEvent;
      IsRegistered = true;
    }

    /// <summary>
    /// Marks a save as needed when any adjustment has a non-zero delta; the save itself waits until
    /// Update.
    /// </summary>
    void OnTerraformEvent(TerraformMode mode, List<TerraformAdjustment> adjustments)
    {
      // A save is already pending, so the list need not be scanned again.
      if (RequiresSave) return;

      // Iterate over all adjustments to determine if a save is required
      foreach (var adj in adjustments)
      {
        // Delta adjustments of 0.0001 heights are used to simplify dependent segment operations
        // and these should not result in a save. Check delta for a non-zero value.
        if (MathUtils.IsZero(adj.Delta, 0.0001f))
          continue;

        RequiresSave = true;
        return;
      }
    }
  }
}
