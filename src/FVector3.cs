/*
 * Holds a Vector3 as three FInt components. The constructor converts each float with FInt.Create,
 * and toVector3 converts back with ToFloat for rendering.
 */
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public struct FVector3
    {
        public FInt X;
        public FInt Y;
        public FInt Z;

        //Converts all the data types to their fixed versions
        public FVector3(Vector3 v)
        {
            X = FInt.Create(v.X);
            Y = FInt.Create(v.Y);
            Z = FInt.Create(v.Z);
        }

        public Vector3 toVector3()
        {
            return new Vector3(X.ToFloat(), Y.ToFloat(), Z.ToFloat());
        }
    }
}
