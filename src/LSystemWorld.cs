/*
 * Builds a random branching tree from a seeded set of L-system rules and turns it into the
 * geometry the game uses: an edge list, a k-d tree over the edges, wireframe line strips and an
 * indexed ribbon mesh. The constructor regenerates the rules and the tree until the tree has at
 * least 500 vertices, then builds only the outputs asked for. The edge list is built whenever the
 * k-d tree is wanted, because the tree is made from it. generateLineStructure records the centre
 * of mass, the bounding-box centre and each one's largest node distance. generateFullModel relies
 * on the numVertices it leaves behind to size the vertex array.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace LSystemSpace
{
    public class LSystemWorld
    {
        /// <summary>
        /// Seeded from param.seed, so the same parameters give the same world as long as every
        /// random draw happens in the same order.
        /// </summary>
        public Random r;
        private LSystemRule[] rules;
        private LSystemNode lineStructure;
        private VertexFull[] vertices;
        private int[] indices;
        LSystemParameters param;

        int numRules;
        int maxVertices;
        /// <summary>
        /// Node count of the current tree, root included; it is zeroed before each retry.
        /// </summary>
        public int numVertices;

        Vector3 centerOfMass;
        float maxDistanceFromCenter;

        public Vector3 positionalCenter;
        public float maxDistanceFromPositionalCenter;

        /// <summary>
        /// Each array is one connected strip running from the root or a branch point down to a
        /// leaf.
        /// </summary>
        public List<VertexPositionColor[]> lineStrips;

        public List<Vector3[]> edges;

        public KdTree kdTree;

        public LSystemWorld(LSystemParameters param, bool buildKdTree, bool buildEdgeList, bool buildLineModel, bool buildFullModel)
        {
            r = new Random(param.seed);
            this.rules = new LSystemRule[param.numRules];
            this.numRules = param.numRules;
            this.param = param;
            this.maxVertices = param.maxVertices;
            // Each retry reuses the same Random, so it draws fresh rules; any tree with fewer than
            // 500 nodes is thrown away.
            while (numVertices < 500)
            {
                numVertices = 0;
                this.generateRules();
                this.generateLineStructure();
            }
            if (buildEdgeList || buildKdTree)
            {
                this.generateEdgeList();
            }
            if (buildLineModel)
            {
                this.generateLineModel();
            }
            if (buildFullModel)
            {
                this.generateFullModel();
            }
            if (buildKdTree)
            {
                this.kdTree = new KdTree(edges, param.lengthMean + param.lengthSpread);
            }
        }

        /// <summary>
        /// Walks the tree breadth-first starting at the root's children and emits one
        /// parent-to-child position pair per non-root node, so edges.Count is numVertices − 1.
        /// </summary>
        public void generateEdgeList()
        {
            this.edges = new List<Vector3[]>();
            List<LSystemNode> nextNodes = new List<LSystemNode>(this.lineStructure.getChildren());
            
            while (nextNodes.Count > 0)
            {
                List<LSystemNode> temp = new List<LSystemNode>();
                foreach (LSystemNode node in nextNodes)
                {
                    Vector3[] edge = new Vector3[]{
                        node.getParent().getVertex().Position,
                        node.getVertex().Position
                    };
                    edges.Add(edge);
                    temp.AddRange(node.getChildren());
                }
                nextNodes = temp;
            }
        }
        /// <summary>
        /// A depth-first walk that cuts the tree into strips: each strip follows first children
        /// down to a leaf and is then closed. When a stacked sibling is resumed, the new strip
        /// starts with that sibling's parent so it stays joined to the branch point.
        /// </summary>
        public void generateLineModel()
        {
            this.lineStrips = new List<VertexPositionColor[]>();

            Stack<LSystemNode> nodeStack = new Stack<LSystemNode>();
            // Children after the first are pushed in order and popped in reverse; e.g. for
            // children A, B, C the walk takes A, then C, then B.
            LSystemNode node = this.lineStructure;
            List<VertexPositionColor> lineStrip = new List<VertexPositionColor>();
            while (node != null || nodeStack.Count > 0)
            {
                if (node != null)
                {
                    VertexPositionColor vPos = node.getVertex();
                    // VertexPositionColor is a struct, so this recolours only the copy that goes
                    // into the strip, not the node's own vertex; alpha 64 is about a quarter
                    // opacity.
                    vPos.Color = new Color(vPos.Color.R, vPos.Color.G, vPos.Color.B, (byte)64);
                    lineStrip.Add(vPos);
                    List<LSystemNode> children = node.getChildren();
                    if (children.Count > 0)
                    {
                        node = children[0];
                        for (int i = 1; i < children.Count; i++)
                        {
                            nodeStack.Push(children[i]);
                        }
                    }
                    else
                    {
                        node = null;
                        lineStrips.Add(lineStrip.ToArray());
                        lineStrip.Clear();
                    }
                }
                else
                {
                    node = nodeStack.Pop();
                    VertexPositionColor vPos = node.getParent().getVertex();
                    vPos.Color = new Color(vPos.Color.R, vPos.Color.G, vPos.Color.B, (byte)64);
                    lineStrip.Add(vPos);
                }
            }
        }

        /// <summary>
        /// Uses the same depth-first order as generateLineModel and gives the nth node visited the
        /// slots 2n and 2n+1. A parent is always numbered before its children, so generateIndices
        /// can read the parent's slot when the child is reached. The array size numVertices × 2
        /// fits because numVertices counts every node, root included. The root has no parent and
        /// adds no triangles.
        /// </summary>
        public void generateFullModel()
        {
            int nodeCount = 0;
            this.vertices = new VertexFull[numVertices * 2];
            List<int> indexList = new List<int>();
            Stack<LSystemNode> nodeStack = new Stack<LSystemNode>();
            LSystemNode node = this.lineStructure;
            while (node != null || nodeStack.Count > 0)
            {
                if (node != null)
                {
                    node.setVBufferIndex(nodeCount++ * 2);
                    this.generateVertices(node);
                    if (node.getParent() != null)
                    {
                        this.generateIndices(node, indexList);
                    }
                    List<LSystemNode> children = node.getChildren();
                    if (children.Count > 0)
                    {

                        node = children[0];
                        for (int i = 1; i < children.Count; i++)
                        {
                            nodeStack.Push(children[i]);
                        }
                    }
                    else
                    {
                        node = null;
                    }
                }
                else
                {
                    node = nodeStack.Pop();
                }
            }
            this.indices = indexList.ToArray();
        }

        private void generateVertices(LSystemNode node)
        {
            VertexPositionColor nodeVertex = node.getVertex();

            // The node's local −Z axis is scaled by param.thickness; the two side vertices sit at
            // plus and minus this offset, which gives the ribbon its width.
            Vector3 antennaOffset = Vector3.Transform(new Vector3(0, 0, -param.thickness), node.getDirection());

            // Leaves, and a root with exactly one child, collapse both sides onto the node, so the
            // ribbon closes to a point at its tips and base.
            if (node.getChildren().Count == 0 || 
                (node == this.lineStructure && node.getChildren().Count == 1))
            {
                antennaOffset = Vector3.Zero;
            }

            VertexFull fa = new VertexFull();
            VertexFull fb = new VertexFull();

            float lengthFromRoot = node.getLengthFromRoot();

            fa.Position = nodeVertex.Position + antennaOffset;
            fa.Color = nodeVertex.Color;
            // U is 0.5 − 0.5/textureStretchX on this side and 0.5 + 0.5/textureStretchX on the
            // other, e.g. 0.25 and 0.75 for a stretch of 2. V grows with path length from the root
            // divided by textureStretchY, so the texture runs along each branch.
            fa.TextureCoordinate = new Vector2(0.5f - 0.5f / param.textureStretchX, lengthFromRoot / param.textureStretchY);
            Quaternion temp = node.getDirection();
            // With children, the frame is the normalized sum of the node's own direction and the
            // normalized sum of its children's directions, which blends the orientation across the
            // joint; leaves keep their own direction.
            if (node.getChildren().Count > 0)
            {
                Quaternion quaternionSum = new Quaternion(0, 0, 0, 0);
                foreach (LSystemNode child in node.getChildren())
                {
                    quaternionSum += child.getDirection();
                }
                quaternionSum.Normalize();
                temp += quaternionSum;
                temp.Normalize();
            }
            fa.Normal = Vector3.Transform(Vector3.UnitY, temp);
            fa.Tangent = Vector3.Transform(Vector3.UnitZ, temp);
            fa.Binormal = Vector3.Transform(Vector3.UnitX, temp);

            fb.Position = nodeVertex.Position - antennaOffset;
            fb.Color = fa.Color;
            fb.TextureCoordinate = new Vector2(0.5f + 0.5f / param.textureStretchX, lengthFromRoot / param.textureStretchY);
            fb.Normal = fa.Normal;
            fb.Tangent = fa.Tangent;
            // Both sides share one frame; only position and U differ.
            fb.Binormal = fa.Binormal;

            this.vertices[node.getVBufferIndex()] = fa;
            this.vertices[node.getVBufferIndex() + 1] = fb;
        }
        private void generateIndices(LSystemNode node, List<int> indexList)
        {
            // Two triangles join the parent's pair to the child's pair, (pa, pb, ca) and (pb, ca,
            // cb); e.g. parent slot 4 and child slot 10 give 4,5,10 and 5,10,11.
            int pa = node.getParent().getVBufferIndex();
            int pb = pa + 1;
            int ca = node.getVBufferIndex();
            int cb = ca + 1;

            indexList.Add(pa);
            indexList.Add(pb);
            indexList.Add(ca);

            indexList.Add(pb);
            indexList.Add(ca);
            indexList.Add(cb);
        }

        private void generateLineStructure()
        {
            // The root takes a random rule; r.Next() is never negative, so the modulo always gives
            // an index from 0 to numRules − 1.
            this.lineStructure = new LSystemNode(this.rules[r.Next() % numRules], null, param.quirksMode);

            List<LSystemNode> currentDepth = new List<LSystemNode>();
            currentDepth.Add(lineStructure);

            // vCount starts at 1 for the root and adds one whole level at a time, so it can pass
            // maxVertices by up to one level's worth of nodes before the loop stops.
            int vCount = 1;

            float edgeMagnitudeSum = 0;
            Vector3 edgeCenterSum = Vector3.Zero;
            // The bounds start at the origin rather than the root's position, so the box always
            // contains the origin.
            Vector3 minPosition = Vector3.Zero;
            Vector3 maxPosition = Vector3.Zero;

            while (currentDepth.Count != 0 && vCount < this.maxVertices)
            {
                List<LSystemNode> nextDepth = new List<LSystemNode>();
                foreach (LSystemNode parent in currentDepth)
                {
                    // generateChildren draws from the same r, so rule building and tree growth
                    // share one seeded sequence.
                    List<LSystemNode> children = parent.generateChildren(this.r, param.quirksMode);
                    foreach (LSystemNode child in children)
                    {
                        float s = Vector3.Distance(child.getVertex().Position, parent.getVertex().Position);
                        edgeMagnitudeSum += s;
                        // Each edge midpoint is weighted by the edge's length s, since (a + b)·s/2
                        // is the midpoint times s. Dividing by the length sum gives a
                        // length-weighted centre; e.g. edges of length 1 and 3 weigh 1:3 toward
                        // the longer edge's midpoint.
                        edgeCenterSum += (child.getVertex().Position + parent.getVertex().Position) * (s / 2);

                        minPosition.X = Math.Min(minPosition.X, child.getVertex().Position.X);
                        minPosition.Y = Math.Min(minPosition.Y, child.getVertex().Position.Y);
                        minPosition.Z = Math.Min(minPosition.Z, child.getVertex().Position.Z);

                        maxPosition.X = Math.Max(maxPosition.X, child.getVertex().Position.X);
                        maxPosition.Y = Math.Max(maxPosition.Y, child.getVertex().Position.Y);
                        maxPosition.Z = Math.Max(maxPosition.Z, child.getVertex().Position.Z);

                    }
                    nextDepth.AddRange(children);
                }
                vCount += nextDepth.Count;
                currentDepth = nextDepth;
            }

            this.numVertices = vCount;
            this.centerOfMass = edgeCenterSum / edgeMagnitudeSum;

            this.positionalCenter = (minPosition + maxPosition) / 2;

            // A second breadth-first pass is needed because the two centres are known only once
            // the whole tree exists; it measures every node, including the root.
            currentDepth = new List<LSystemNode>();
            currentDepth.Add(lineStructure);
            this.maxDistanceFromCenter = 0;
            this.maxDistanceFromPositionalCenter = 0;
            while (currentDepth.Count > 0)
            {
                List<LSystemNode> nextDepth = new List<LSystemNode>();
                foreach (LSystemNode parent in currentDepth)
                {
                    // maxDistanceFromCenter is measured from the length-weighted centre, and
                    // maxDistanceFromPositionalCenter from the bounding-box centre.
                    this.maxDistanceFromCenter = Math.Max(this.maxDistanceFromCenter, Vector3.Distance(parent.getVertex().Position, this.centerOfMass));
                    this.maxDistanceFromPositionalCenter = Math.Max(this.maxDistanceFromPositionalCenter, Vector3.Distance(parent.getVertex().Position, this.positionalCenter));

                    nextDepth.AddRange(parent.getChildren());
                }
                currentDepth = nextDepth;
            }
        }

        /// <summary>
        /// First builds numRules base rules, each with a random rotation, length and colour. Then
        /// it gives each rule ruleSetsPerRule successor sets, each a short random list of rules
        /// with a weight from expinv(1, ·).
        /// </summary>
        private void generateRules()
        {
            for (int i = 0; i < this.numRules; i++)
            {
                // Rotating the X axis about X leaves it unchanged, so the axis ends up as a random
                // direction in the XY plane set by the Z rotation, though both draws are still
                // taken.
                Vector3 axis = Vector3.Transform(new Vector3(1, 0, 0), Matrix.Identity * Matrix.CreateRotationX((float)(this.rand() * 2 * Math.PI)) * Matrix.CreateRotationZ((float)(this.rand() * 2 * Math.PI)));
                // Each colour channel is a triangle wave over i, shifted by a third of numRules
                // per channel and clamped to 0.1–1, so the colours step around a hue wheel. E.g.
                // with 6 rules, rule 0 gives red |0 − 1|·3 − 1 = 2, clamped to 1; green |2·2/6 −
                // 1|·3 − 1 = 0, raised to 0.1; blue is likewise 0.1.
                this.rules[i] = new LSystemRule(
                    Quaternion.CreateFromAxisAngle(axis,
                        Utility.expinv(param.rotationMean, this.rand())
                        ),
                    Utility.uniforminv(param.lengthMean, param.lengthSpread, (float)Math.Pow(this.rand(), 1.5)),
                    new Color(
                        new Vector4(
                            Math.Max(0.1f, Math.Min(1, Math.Max(0, (Math.Abs(i * 2 / (float)this.numRules - 1) * 3 - 1)))),
                            Math.Max(0.1f, Math.Min(1, Math.Max(0, (Math.Abs((i + this.numRules / 3f) % this.numRules * 2 / (float)this.numRules - 1) * 3 - 1)))),
                            Math.Max(0.1f, Math.Min(1, Math.Max(0, (Math.Abs((i + this.numRules / 1.5f) % this.numRules * 2 / (float)this.numRules - 1) * 3 - 1)))),
                            1)));
            }
            for (int i = 0; i < this.numRules; i++)
            {
                for (int j = 0; j < param.ruleSetsPerRule; j++)
                {
                    List<LSystemRule> newRule = new List<LSystemRule>();
                    // The set gets one rule for each k below u, so a u of 2.3 gives three rules
                    // and a u of 0 or less gives none. About one time in a hundred, u is forced to
                    // 0 and the set is empty.
                    float u = -Utility.expinv(0.25f, this.rand());
                    if (this.rand() < 0.01)
                        u = 0;
                    for (int k = 0; k < u; k++)
                    {
                        int ruleIndex = (int)Math.Round(Utility.uniforminv(i, param.ruleSpread, this.rand())) % this.numRules;
                        // The first rule in a set may be rule i itself; later ones are redrawn
                        // until they differ from i.
                        if (k > 0)
                        {
                            while (ruleIndex == i)
                            {
                                ruleIndex = (int)Math.Round(Utility.uniforminv(i, param.ruleSpread, this.rand())) % this.numRules;
                            }
                            
                        }
                        // The draw around i can fall below zero, and C#'s % keeps the sign, so a
                        // negative index is wrapped once; e.g. with 8 rules, −3 % 8 = −3 becomes
                        // 5.
                        if (ruleIndex < 0)
                        {
                            ruleIndex += this.numRules;
                        }
                        newRule.Add(this.rules[ruleIndex]);
                    }
                    this.rules[i].addRuleSet(newRule, Utility.expinv(1, this.rand()));
                }
            }
        }

        float rand()
        {
            return (float)(this.r.NextDouble());
        }

        public VertexFull[] getVertices()
        {
            return this.vertices;
        }
        public int[] getIndices()
        {
            return this.indices;
        }
        public Vector3 getCenterOfMass()
        {
            return this.centerOfMass;
        }
        public float getMaxDistanceFromCenter()
        {
            return this.maxDistanceFromCenter;
        }
    }
}
