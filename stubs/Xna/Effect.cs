// Stand-in for the XNA Framework 3.1: effects. Parameters keep the values set, techniques and passes
// take Begin/End; nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; } = new EffectTechnique();

        internal Effect()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    public class EffectParameter
    {
        internal object value;

        public void SetValue(bool v) => value = v;
        public void SetValue(Vector3 v) => value = v;
        public void SetValue(Matrix v) => value = v;
        public void SetValue(Texture v) => value = v;
    }

    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> all = new Dictionary<string, EffectParameter>();

        /// <summary>
        /// In this stub any name gives a parameter, created on first use, whereas XNA gives null
        /// for a name the effect does not declare.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p;
                if (!all.TryGetValue(name, out p))
                {
                    all[name] = p = new EffectParameter();
                }
                return p;
            }
        }
    }

    public class EffectTechnique
    {
        public EffectPassCollection Passes { get; } = new EffectPassCollection();
    }

    public class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> all = new Dictionary<string, EffectTechnique>();

        /// <summary>
        /// An unknown technique name is likewise created here instead of giving null, as XNA does.
        /// </summary>
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t;
                if (!all.TryGetValue(name, out t))
                {
                    all[name] = t = new EffectTechnique();
                }
                return t;
            }
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly EffectPass pass = new EffectPass();
        public EffectPass this[int index] => pass;
        public IEnumerator<EffectPass> GetEnumerator() => ((IEnumerable<EffectPass>)new[] { pass }).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
