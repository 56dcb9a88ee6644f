// Stand-in for the FishNet networking library: client and server in one process, as FishNet's
// host mode runs them. Broadcasts and Rpcs are handed on directly. Written from this project's calls.
using System;
using System.Collections.Generic;
using FishNet.Broadcast;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Transporting;

namespace FishNet
{
    public static class InstanceFinder
    {
        public static ClientManager ClientManager;
        public static ServerManager ServerManager;
    }
}

namespace FishNet.Broadcast
{
    public interface IBroadcast
    {
    }
}

namespace FishNet.Transporting
{
    public enum Channel
    {
        Reliable
    }

    public enum LocalConnectionState
    {
        Stopped,
        Starting,
        Started
    }

    public struct ClientConnectionStateArgs
    {
        public LocalConnectionState ConnectionState;
    }
}

namespace FishNet.Connection
{
    public class NetworkConnection
    {
        /// <summary>
        /// The server closes the connection; its client sees Stopped.
        /// </summary>
        public void Disconnect(bool immediately)
        {
            InstanceFinder.ClientManager.Stop(this);
        }
    }
}

namespace FishNet.Managing
{
    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        private void Awake()
        {
            InstanceFinder.ClientManager = new ClientManager();
            InstanceFinder.ServerManager = new ServerManager();
        }
    }

    public class ClientManager
    {
        public event Action<ClientConnectionStateArgs> OnClientConnectionState;
        public NetworkConnection Connection;
        private readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();

        /// <summary>
        /// A started client stays as it is.
        /// </summary>
        public void StartConnection()
        {
            if (Connection != null)
            {
                return;
            }
            // Here Starting and Started are raised inside this call, while in FishNet the
            // transport reports them in later frames.
            SetState(LocalConnectionState.Starting);
            Connection = new NetworkConnection();
            SetState(LocalConnectionState.Started);
        }

        internal void Stop(NetworkConnection connection)
        {
            if (connection == Connection)
            {
                Connection = null;
                SetState(LocalConnectionState.Stopped);
            }
        }

        private void SetState(LocalConnectionState state)
        {
            OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = state });
        }

        public void RegisterBroadcast<T>(Action<T, Channel> handler) where T : struct, IBroadcast
        {
            handlers[typeof(T)] = Delegate.Combine(handlers.GetValueOrDefault(typeof(T)), handler);
        }

        internal void Receive<T>(T message)
        {
            (handlers.GetValueOrDefault(typeof(T)) as Action<T, Channel>)?.Invoke(message, Channel.Reliable);
        }

        public void Broadcast<T>(T message) where T : struct, IBroadcast
        {
            if (Connection != null)
            {
                // The struct reaches the server's handlers within this call, with no
                // serialization, unlike FishNet, which sends it through the transport.
                InstanceFinder.ServerManager.Receive(Connection, message);
            }
        }
    }

    public class ServerManager
    {
        private readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();

        public void RegisterBroadcast<T>(Action<NetworkConnection, T, Channel> handler) where T : struct, IBroadcast
        {
            handlers[typeof(T)] = Delegate.Combine(handlers.GetValueOrDefault(typeof(T)), handler);
        }

        internal void Receive<T>(NetworkConnection connection, T message)
        {
            (handlers.GetValueOrDefault(typeof(T)) as Action<NetworkConnection, T, Channel>)?.Invoke(connection, message, Channel.Reliable);
        }

        public void Broadcast<T>(NetworkConnection connection, T message) where T : struct, IBroadcast
        {
            if (connection == InstanceFinder.ClientManager.Connection)
            {
                InstanceFinder.ClientManager.Receive(message);
            }
        }

        /// <summary>
        /// In host mode the object starts on the client at once.
        /// </summary>
        public void Spawn(UnityEngine.GameObject gameObject, NetworkConnection ownerConnection)
        {
            FishNet.Object.NetworkBehaviour behaviour = gameObject.GetComponent<FishNet.Object.NetworkBehaviour>();
            behaviour.Owner = ownerConnection;
            // Only Owner is set and OnStartClient run; FishNet's Spawn would also run
            // OnStartServer on the server side.
            behaviour.OnStartClient();
        }
    }
}

namespace FishNet.Serializing
{
}

namespace FishNet.Object.Synchronizing
{
}

namespace FishNet.Object
{
    public class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public NetworkConnection Owner { get; internal set; }
        public bool IsOwner => Owner != null && Owner == InstanceFinder.ClientManager.Connection;

        public virtual void OnStartClient()
        {
        }
    }

    // In host mode calling an Rpc runs it: ServerRpc for the server, ObserversRpc for every
    // observer, TargetRpc for the client of the connection passed first.
    public class ServerRpcAttribute : Attribute
    {
    }

    public class ObserversRpcAttribute : Attribute
    {
    }

    public class TargetRpcAttribute : Attribute
    {
    }
}
