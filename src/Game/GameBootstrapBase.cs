/*
 * Makes sure one GameManager exists when a bootstrap object wakes and hooks the subclass into the
 * manager's ready notification. Awake runs ConstructGameManager, which builds the manager from
 * GameManagerPrefab only when GameManager.Instance is unset. It then subscribes OnGameManagerReady
 * and calls OnApplicationStart.
 */
#nullable enable
using UnityEngine;

namespace IXNOREN.Game
{
    public abstract class GameBootstrapBase : MonoBehaviour
    {
        public GameObject GameManagerPrefab = null!;

        protected abstract void OnGameManagerReady();

        protected virtual void Awake()
        {
            ConstructGameManager();
        }

        protected bool ConstructGameManager()
        {
            // If an instance already exists, the prefab is not used, but the handler is still
            // subscribed and OnApplicationStart is still called.
            if (GameManager.Instance == null) 
            {
                //Instantiate GameManager if not set!
                if (GameManagerPrefab == null!)
                {
                    // Each failure path returns false before the subscription, so
                    // OnGameManagerReady is not hooked up for this bootstrap.
                    Debug.LogError("No GameManager prefab was provided to the bootstrap!");
                    return false;
                }
                
                GameObject GameManagerGO = GameObject.Instantiate(GameManagerPrefab);
                if (GameManagerGO == null)
                {
                    Debug.LogError("Failed to instantiate GameManager prefab!");
                    return false;
                }
                
                GameManagerGO.name = "GameManager";
                
                GameManager Gm = GameManagerGO.GetComponent<GameManager>();
                if (Gm == null!)
                {
                    Debug.LogError("Instantiated GameManager GameObject is missing GameManager component!");
                    return false;
                }
                
                GameManager.Instance = Gm;
            }
            
            //GameManager.Instance is supposed to be set in this point.
            GameManager.Instance.GameManagerReadyEvent += OnGameManagerReady;
            GameManager.Instance.OnApplicationStart();
            
            return true;
        }
    }
}
