/*
 * Plain data record holding a turn, an entity index and a position.
 */
using System.Xml.Serialization;

namespace LSystemSpace
{
    public struct BuildCommand
    {
        public int turn;
        public int whichEntity;
        public FVector3 fPos;
    }
}
