/*
 * Plain mutable holder for the current player's id, entity, game object, controller and camera
 * references; Scene's spawn handler sets each member through Systems.PlayerData.
 */
using Pathfinding;
using System;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.SceneManagement;
using IXNOREN.Input;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN
{
  public sealed class PlayerMetadata
  {
    public Guid PlayerId;
    public Entities.PlayerEntity Player { get; set; }
    public GameObject PlayerGo { get; set; }
    public PlayerController PlayerController { get; set; }
    public GameObject PlayerCameraGo { get; set; }
    public CameraController PlayerCameraController { get; set; }
    public Camera PlayerCamera { get; set; }
  }
}
