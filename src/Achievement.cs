/*
 * Holds one achievement's progress toward a fixed target value, and derives from it a completed
 * flag and a 0–100 percentage that the provider reports to the social platform.
 */
using System;
using UnityEngine;

public sealed class Achievement
{
    public Achievement(string gameCenterID, string googlePlayServicesID, Enum type, int targetValue, bool isIncremental)
    {
        // socialID comes from the second argument, and every lookup and report in the provider
        // keys on it.
        socialID = googlePlayServicesID;
        this.type = type;
        this.targetValue = targetValue;
        this.isIncremental = isIncremental;
    }

    public string socialID { get; private set; }
    public Enum type { get; private set; }
    public bool isIncremental { get; private set; }
    public bool isCompleted
    {
        get
        {
            return currentValue >= targetValue;
        }
    }
    public int targetValue { get; private set; }
    public int currentValue { get; internal set; }
    /// <summary>
    /// Clamps currentValue into 0..targetValue before dividing. For example, 15 of 10 gives 100.0
    /// and 3 of 10 gives 30.0.
    /// </summary>
    public double progress
    {
        get
        {
            return (double)Mathf.Clamp(currentValue, 0, targetValue) / (double)targetValue * 100.0;
        }
    }
}
