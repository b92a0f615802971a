// Stand-in for Photon Fusion: a runner that spawns objects locally, with no network.
using System.Collections.Generic;
using UnityEngine;

namespace Fusion
{
    public class NetworkObject : MonoBehaviour
    {
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner;
    }

    public class NetworkRunner
    {
        public readonly List<NetworkObject> Spawned = new List<NetworkObject>();

        public NetworkObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            var spawned = new GameObject();
            // Copies component types but not field values; Fusion's Spawn clones the prefab,
            // values included.
            foreach (Component component in prefab.components)
            {
                if (!(component is Transform))
                {
                    spawned.AddComponent(component.GetType());
                }
            }
            spawned.transform.position = position;
            var networkObject = spawned.transform.GetComponent<NetworkObject>();
            Spawned.Add(networkObject);
            return networkObject;
        }
    }
}
