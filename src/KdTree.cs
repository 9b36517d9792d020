/*
 * Stores line segments in a kd-tree keyed on each segment's first endpoint, cycling the split axis
 * X, Y, Z by depth. It answers "closest point on any segment" queries. FindClosest resets the
 * per-query fields bestDistance and numTests, NNSearch walks the tree, and ClosestPointOnEdge then
 * projects onto the winning segment. Splits ignore the second endpoint, so pruning subtracts
 * maxEdgeLength from the split-plane distance to avoid skipping segments that reach across the
 * plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class KdTree
    {
        private KdNode root;
        /// <summary>
        /// Squared distance to the best segment found so far. It is shared by all recursive
        /// NNSearch calls of one query and reset by FindClosest.
        /// </summary>
        private float bestDistance;
        private int numTests;
        /// <summary>
        /// Must be at least the length of every edge. Otherwise pruning can discard a subtree whose
        /// segment actually lies closer.
        /// </summary>
        private float maxEdgeLength = 0.0f;
        
        /// <summary>
        /// The passed list is sorted in place, so the caller's order changes. Each array needs at
        /// least two points.
        /// </summary>
        public KdTree(List<Vector3[]> edges, float maxEdgeLength)
        {
            this.maxEdgeLength = maxEdgeLength;
            root = BuildKdTree(edges, 0);
        }

        private KdNode BuildKdTree(List<Vector3[]> edges, int depth)
        {
            if (edges.Count > 0)
            {
                if (depth % 3 == 0)
                {
                    edges.Sort(CompareX);
                }
                else if (depth % 3 == 1)
                {
                    edges.Sort(CompareY);
                }
                else
                {
                    edges.Sort(CompareZ);
                }

                // With 5 edges the median is 2, the left subtree gets indices 0–1 and the right
                // gets 3–4. GetRange copies, so child sorts leave this list intact.
                int median = edges.Count / 2;
                KdNode node = new KdNode(edges[median][0], edges[median][1]);

                // A child is built only when its range is non-empty, so leaves keep null children.
                if (median > 0)
                {
                    node.leftChild = BuildKdTree(edges.GetRange(0, median), depth + 1);
                }
                if (median < edges.Count - 1)
                {
                    node.rightChild = BuildKdTree(edges.GetRange(median + 1, edges.Count - (median + 1)), depth + 1);
                }

                return node;
            }

            return null;
        }

        public Vector3 FindClosest(Vector3 point)
        {
            numTests = 0;
            // This is a large sentinel, though the first visited node replaces best anyway because
            // best is null.
            bestDistance = 10000000000.0f;

            KdNode node = NNSearch(root, point, null, 0);

            // An empty tree has a null root, so the query point itself is returned.
            return (node != null) ? ClosestPointOnEdge(point, node) : point;
        }


        private KdNode NNSearch(KdNode node, Vector3 point, KdNode best, int depth)
        {
            if (node == null) return best;

            numTests++;
            float d = DistanceSquaredToEdge(point, node);

            if (best == null || d < bestDistance)
            {
                best = node;
                bestDistance = d;
            }

            KdNode nearChild, farChild;
            bool leftSearch = false;
            
            float distToSplitPlane;
            
            if (depth % 3 == 0)
            {
                leftSearch = (point.X < node.point1.X);
                // A negative value means the query lies within one edge length of the plane, so
                // the far side is always searched.
                distToSplitPlane = Math.Abs(point.X - node.point1.X) - maxEdgeLength;
            }
            else if (depth % 3 == 1)
            {
                leftSearch = (point.Y < node.point1.Y);
                distToSplitPlane = Math.Abs(point.Y - node.point1.Y) - maxEdgeLength;
            }
            else
            {
                leftSearch = (point.Z < node.point1.Z);
                distToSplitPlane = Math.Abs(point.Z - node.point1.Z) - maxEdgeLength;
            }
            
            if (leftSearch)
            {
                nearChild = node.leftChild;
                farChild = node.rightChild;
            }
            else
            {
                nearChild = node.rightChild;
                farChild = node.leftChild;
            }

            // The near side is searched first so bestDistance shrinks before the far-side pruning
            // test.
            best = NNSearch(nearChild, point, best, depth + 1);

            // The value is squared before comparing because bestDistance holds a squared distance.
            if (distToSplitPlane < 0.0f || distToSplitPlane * distToSplitPlane < bestDistance)
            {
                best = NNSearch(farChild, point, best, depth + 1);
            }

            return best;
        }
        
        private Vector3 ClosestPointOnEdge(Vector3 point, KdNode edge) 
        {
            Vector3 dir = edge.point2 - edge.point1;
            // This is the scalar projection of point - point1 onto the edge direction. For edge
            // (0,0,0)–(10,0,0) and point (4,3,0) it is 4, so the result is (4,0,0).
            float projectedLength = Vector3.Dot(dir, point - edge.point1) / Vector3.Distance(Vector3.Zero, dir);
            
            // A projection before point1 or past point2 falls outside the segment, so the nearer
            // endpoint is returned instead.
            if (projectedLength < 0 || (projectedLength * projectedLength) > Vector3.DistanceSquared(edge.point1, edge.point2))
            {
                if (Vector3.DistanceSquared(edge.point1, point) > Vector3.DistanceSquared(edge.point2, point))
                    return edge.point2;
                else
                    return edge.point1;
            }
            else
                return Vector3.Normalize(edge.point2 - edge.point1) * projectedLength + edge.point1;
        }

        private float DistanceSquaredToEdge(Vector3 point, KdNode edge)
        {
            Vector3 dir = edge.point2 - edge.point1;
            float projectedLength = Vector3.Dot(dir, point - edge.point1) / Vector3.Distance(Vector3.Zero, dir);

            if (projectedLength < 0 || (projectedLength * projectedLength) > Vector3.DistanceSquared(edge.point1, edge.point2))
            {
                // Uses the same projection logic as ClosestPointOnEdge but returns squared
                // distance. For the (4,3,0) example that is 9.
                return Math.Min(Vector3.DistanceSquared(edge.point1, point), Vector3.DistanceSquared(edge.point2, point));
            }
            else
                return Vector3.DistanceSquared(Vector3.Normalize(dir) * projectedLength + edge.point1, point);
        }

        private static int CompareX(Vector3[] v1, Vector3[] v2)
        {
            // Orders edges by the first endpoint only, matching the coordinate NNSearch compares
            // against.
            return v1[0].X.CompareTo(v2[0].X);
        }

        private static int CompareY(Vector3[] v1, Vector3[] v2)
        {
            return v1[0].Y.CompareTo(v2[0].Y);
        }

        private static int CompareZ(Vector3[] v1, Vector3[] v2)
        {
            return v1[0].Z.CompareTo(v2[0].Z);
        }
    }

    public class KdNode 
    {
        /// <summary>
        /// point1 is also the splitting coordinate for this node's depth, and point2 only matters
        /// for distance.
        /// </summary>
        public Vector3 point1, point2;
        public KdNode leftChild, rightChild;

        public KdNode(Vector3 point1, Vector3 point2) 
        {
            this.point1 = point1;
            this.point2 = point2;
        }
    }

    }
