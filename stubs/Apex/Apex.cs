// Replacement for the Apex Path/Steering plug-in: the message bus, movable units that walk to a destination over frames, the As<T>() lookup.
using System.Collections.Generic;
using UnityEngine;

namespace Apex
{
    public static class SharedExtensions
    {
        /// <summary>The first component on c's GameObject that is a T (T is usually an interface), or null.</summary>
        public static T As<T>(this Component c) where T : class
        {
            foreach (Component x in c.GetComponents<Component>())
                if (x is T) return x as T;
            return null;
        }
    }
}

namespace Apex.Services
{
    public interface IHandleMessage<T>
    {
        void Handle(T message);
    }

    public interface IMessageBus
    {
        void Subscribe<T>(IHandleMessage<T> subscriber);
        void Unsubscribe<T>(IHandleMessage<T> subscriber);
        void Post<T>(T message);
    }

    /// <summary>Post hands the message at once to every subscriber of that message type, in subscription order.</summary>
    public class BasicMessageBus : IMessageBus
    {
        readonly Dictionary<System.Type, List<object>> subscribers = new Dictionary<System.Type, List<object>>();

        public void Subscribe<T>(IHandleMessage<T> subscriber)
        {
            List<object> l;
            if (!subscribers.TryGetValue(typeof(T), out l)) subscribers[typeof(T)] = l = new List<object>();
            if (!l.Contains(subscriber)) l.Add(subscriber);
        }

        public void Unsubscribe<T>(IHandleMessage<T> subscriber)
        {
            List<object> l;
            if (subscribers.TryGetValue(typeof(T), out l)) l.Remove(subscriber);
        }

        public void Post<T>(T message)
        {
            List<object> l;
            if (!subscribers.TryGetValue(typeof(T), out l)) return;
            foreach (IHandleMessage<T> s in l.ToArray()) s.Handle(message);
        }
    }

    public static class GameServices
    {
        public static IMessageBus messageBus { get; set; } = new BasicMessageBus();
    }
}

namespace Apex.Steering
{
    public interface IMovable
    {
        /// <summary>Walk to position; append queues it after the current destinations instead of replacing them.</summary>
        void MoveTo(Vector3 position, bool append);
    }
}

namespace Apex.Steering.Components
{
    /// <summary>Moves its object in a straight line toward each destination in turn at speed units per second.</summary>
    public class SteerForPathComponent : MonoBehaviour, Apex.Steering.IMovable
    {
        public float speed = 2f;
        readonly List<Vector3> destinations = new List<Vector3>();

        public bool isMoving { get { return destinations.Count > 0; } }

        public void MoveTo(Vector3 position, bool append)
        {
            if (!append) destinations.Clear();
            destinations.Add(position);
        }

        void Update()
        {
            if (destinations.Count == 0) return;
            transform.position = Vector3.MoveTowards(transform.position, destinations[0], speed * Time.deltaTime);
            if (transform.position == destinations[0]) destinations.RemoveAt(0);
        }
    }
}

// Namespaces the scripts import without using a type from them.
namespace Apex.Steering.Avoidance { public class AvoidanceNamespace { } }
namespace Apex.WorldGeometry { public class WorldGeometryNamespace { } }
namespace Apex.Stats { public class StatsNamespace { } }
namespace Apex.Gis.Neighbours { public class NeighboursNamespace { } }
