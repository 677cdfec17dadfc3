/*
 * Maps keys of the form "challenge" plus id to saved star counts.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class ChallengeSaveData
{
    public Dictionary<string, int> data = new Dictionary<string, int>();
}
