// Stand-in for Photon PUN's PhotonView (Photon.Pun), written for PeakSuite's callers.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// A networked object. RPC calls the [PunRPC] method of that name on this GameObject's
    /// components at once when the target includes this client (All..., or MasterClient on the
    /// master); Others sends nothing here, as the other clients are not simulated.
    /// </summary>
    public class PhotonView : MonoBehaviour
    {
        /// <summary>The owning player; null for a room object, which the master client controls.</summary>
        public Photon.Realtime.Player Owner { get; set; }

        private static int lastViewId;

        /// <summary>A number distinct to this view, given when the view is created (or copied).</summary>
        public int ViewID { get; set; }

        public bool IsMine => Owner != null ? ReferenceEquals(Owner, PhotonNetwork.LocalPlayer) : PhotonNetwork.IsMasterClient;

        private void Awake()
        {
            ViewID = ++lastViewId;
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!ReachesThisClient(target))
            {
                return;
            }

            object[] args = parameters ?? new object[0];
            bool found = false;
            foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRpc(component.GetType(), methodName, args);
                if (method != null)
                {
                    found = true;
                    try
                    {
                        method.Invoke(component, args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // The RPC's own exception, not the reflection wrapper.
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }

            if (!found)
            {
                throw new MissingMethodException("PhotonView on '" + gameObject.name + "' has no [PunRPC] method " + methodName + " taking these arguments.");
            }
        }

        private static bool ReachesThisClient(RpcTarget target)
        {
            switch (target)
            {
                case RpcTarget.Others:
                case RpcTarget.OthersBuffered:
                    return false;
                case RpcTarget.MasterClient:
                    return PhotonNetwork.IsMasterClient;
                default:
                    return true;
            }
        }

        private static MethodInfo FindRpc(Type type, string methodName, object[] args)
        {
            for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && Accepts(method.GetParameters(), args))
                    {
                        return method;
                    }
                }
            }

            return null;
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }

            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                bool fits = args[i] == null ? !type.IsValueType : type.IsInstanceOfType(args[i]);
                if (!fits)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
