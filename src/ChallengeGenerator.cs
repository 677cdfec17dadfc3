/*
 * Holds a list of challenges as read from or written to JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeGenerator
{
    public List<ChallengeData> challengeData = new List<ChallengeData>();
}
