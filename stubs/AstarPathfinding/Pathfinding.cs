// Plain stand-in of the A* Pathfinding Project (Pathfinding) for running the game without Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    [Serializable]
    public class NavGraph
    {
        public uint initialPenalty;
    }

    [Serializable]
    public struct PathfindingTag
    {
        public uint value;

        public PathfindingTag(uint value) => this.value = value;
    }

    public class GraphUpdateScene : MonoBehaviour
    {
        public PathfindingTag setTag;
    }

    /// <summary>Walks its transform straight towards destination on the x/z plane at maxSpeed, with no obstacles.</summary>
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1;
        public float endReachedDistance = 0.2f;

        public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        public bool hasPath => float.IsFinite(destination.x);
        public float remainingDistance => hasPath ? Flat(destination - transform.position).magnitude : float.PositiveInfinity;
        public bool reachedDestination => remainingDistance <= endReachedDistance;

        public void SearchPath() { }

        /// <summary>The current position, then points one unit apart towards the destination, then the destination.</summary>
        public void GetRemainingPath(List<Vector3> buffer, out bool stale)
        {
            buffer.Clear();
            Vector3 position = transform.position;
            buffer.Add(position);
            stale = !hasPath;
            if (stale) return;
            Vector3 offset = Flat(destination - position);
            float distance = offset.magnitude;
            for (int i = 1; i < distance; i++) buffer.Add(position + offset * (i / distance));
            if (distance > 0) buffer.Add(position + offset);
        }

        private void Update()
        {
            if (!hasPath) return;
            Vector3 offset = Flat(destination - transform.position);
            float step = maxSpeed * Time.deltaTime;
            transform.position += offset.magnitude <= step ? offset : offset * (step / offset.magnitude);
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
