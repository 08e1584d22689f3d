/*
 * Three action kinds in the Facebook namespace: SEND, ASKFOR and TURN.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND, ASKFOR, TURN
    }
}
