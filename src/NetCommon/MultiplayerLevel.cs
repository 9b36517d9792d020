/*
 * Level-choice modes that hosts and joiners compare before starting a match.
 */
namespace NetCommon
{
    public enum MultiplayerLevel { ANY, RANDOM, CUSTOM, FIXED }
}
