using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    //companion class to the Rule class
	public class LSystemRule
	{
		private Quaternion rotation; //the rule include a rotation, length, and color
		private float length;
		private Color color;

		private bool scaled;
		/// <summary>
		/// Parallel to ruleSets: probabilities[i] is the weight of ruleSets[i], and addRuleSet
		/// appends to both so the indexes stay aligned.
		/// </summary>
		private List<float> probabilities = new List<float>(); //each rule set has a probability assigned
		private List<List<LSystemRule>> ruleSets = new List<List<LSystemRule>>();

		public LSystemRule()
		{
		}

		public LSystemRule(Quaternion rotation, float length, Color color)
		{
			this.rotation = rotation;
			this.length = length;
            this.color = color;
		}

		public void setRotation(Quaternion rotation)
		{
			this.rotation = rotation;
		}

		public void setLength(float length)
		{
			this.length = length;
		}

		public void setColor(Color color)
		{
			this.color = color;
		}

		public Quaternion getRotation() 
		{
			return this.rotation;
		}

		public float getLength()
		{
			return this.length;
		}

		public Color getColor() { return color; }

		public void addRuleSet(List<LSystemRule> ruleSet, float probability)
		{
			ruleSets.Add(ruleSet);
			probabilities.Add(probability);
			// Makes the next generateFollowingRules rescale, so the new weight is counted.
			scaled = false;
		}

		// uses the random number generator with the seed to choose what ruleset the next set of following rules should use
		// uses a probability system, so each ruleset has a probability of being used
		public List<LSystemRule> generateFollowingRules(Random r)
		{
			float sum = 0.0f;

			// scales the probabilities so that when added together, it adds up to 1
			if (!scaled) {
				foreach (float f in probabilities) {
					sum += f;
				}

				if (sum != 0) {
				    List<float> newProbabilities = new List<float>();
				    foreach (float f in probabilities) {
					    newProbabilities.Add(f / sum);
				    }

					probabilities = newProbabilities;

				    scaled = true;
				}
                else {
                    // Reached when there are no rule sets or every weight is zero; the message
                    // carries the sum.
                    throw new NotSupportedException(sum.ToString());
                }
			}

			// here we generate the random number to determine with probability what ruleset we use
			float number = (float)r.NextDouble();
			List<float>.Enumerator e = probabilities.GetEnumerator();

			sum = e.Current;
			// count starts at -1 so the first pass lands on rule set 0.
			int count = -1;

			// Walks a running total of the scaled weights. With 0.2, 0.5, 0.3 and number 0.6, the
			// walk stops at 0.7 and picks set 1. The count bound stops the walk at the last set if
			// rounding leaves the total just under 1.
			while ((number > sum) && (count < ruleSets.Count - 1)) {
				++count;
				e.MoveNext();
				sum += e.Current;
			}

			return ruleSets[count % ruleSets.Count];
		}
	}
}
