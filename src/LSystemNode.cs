/*
 * Builds one segment of a branching L-system tree. Each node takes its length, rotation and color
 * from its rule and places its vertex by turning that length along X from the parent's vertex.
 * generateChildren asks the rule for the following rules to grow the next generation, and nodes
 * keep parent and child links plus a vertex-buffer index that callers set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class LSystemNode 
    {
        VertexPositionColor vertex;
        Quaternion direction;
        float length;
        /// <summary>
        /// Path length excluding the root's own length: the root is 0, a child of length 3 gives 3,
        /// and its child of length 1 gives 4.
        /// </summary>
        float lengthFromRoot;
        LSystemRule rule;
        List<LSystemNode> children = new List<LSystemNode>();
        LSystemNode parent;
        int vbufferIndex;
                
        public LSystemNode(LSystemRule rule, LSystemNode parent, bool quirksMode)
        {
            this.rule = rule;
            this.length = rule.getLength();

            Vector3 translation = new Vector3(length, 0, 0);
            Vector3 lastVertex;
            Quaternion lastDirection;
            if (parent == null)
            {
                lastVertex = new Vector3(0);
                lastDirection = Quaternion.Identity;
                lengthFromRoot = 0;
            }
            else
            {
                lastVertex = parent.getVertex().Position;
                lastDirection = parent.getDirection();
                lengthFromRoot = parent.lengthFromRoot + length;
            }

            // Quaternion products do not commute, so the two orders compose the rule's rotation
            // with the parent's direction differently and yield different tree shapes.
            if (quirksMode)
                direction = rule.getRotation() * lastDirection;
            else
                direction = lastDirection * rule.getRotation();

            // The segment lies along local X rotated by direction and is then offset to the
            // parent's end point; a root starts from the origin.
            this.vertex = new VertexPositionColor(Vector3.Transform(translation, direction) + lastVertex,
                    rule.getColor());
            this.parent = parent;

        }

        /// <summary>
        /// Appends to the existing children list and returns that same list, so a second call keeps
        /// the first set and adds another.
        /// </summary>
        public List<LSystemNode> generateChildren(Random r, bool quirksMode)
        {
            List<LSystemRule> followingRules = rule.generateFollowingRules(r);
            foreach (LSystemRule lsr in followingRules)
            {
                children.Add(new LSystemNode(lsr, this, quirksMode));
            }
            return children;
        }

        public List<LSystemNode> getChildren()
        {
            return children;
        }

        public VertexPositionColor getVertex()
        {
            return vertex;
        }

        public float getLength()
        {
            return length;
        }

        public float getLengthFromRoot() { return lengthFromRoot; }

        public Quaternion getDirection()
        {
            return direction;
        }

        public LSystemNode getParent()
        {
            return parent;
        }

        public int getVBufferIndex()
        {
            return vbufferIndex;
        }

        public void setVBufferIndex(int vbufferindex)
        {
            this.vbufferIndex = vbufferindex;
        }
    }
}
