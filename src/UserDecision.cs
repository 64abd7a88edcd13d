/*
 * Action names used in decision option lists; the first four are the ones NextDecisionData adds to
 * its options.
 */
using UnityEngine;

public class UserDecision {

    public const string ACTION_HIT = "hit";
    public const string ACTION_STAND = "stand";
    public const string ACTION_DOUBLE = "double";
    public const string ACTION_SPLIT = "split";

    public const string ACTION_BET = "bet";
}
