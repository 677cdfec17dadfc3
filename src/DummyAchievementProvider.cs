/*
 * Achievement service that does nothing. Progress calls are ignored, and each list property builds
 * a new empty array on every read, so callers never get null.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameService;

public class DummyAchievementProvider
	: IAchievementService, IProvider
{
	#region public_interface_IAchievementService

	public void AddProgress(Enum type, int value)
	{
	}

	public void SetProgress(Enum type, int value)
	{
	}

	#endregion

	#region public_interface_IProvider
	
	/// <summary>
	/// Each access builds a new empty array, so comparing two reads by reference never finds them
	/// equal.
	/// </summary>
	public Achievement[] achievements { get { return new Achievement[0]; } }

	public Achievement[] completedAchievements { get { return new Achievement[0]; } }

	public Achievement[] incompleteAchievements { get { return new Achievement[0]; } }

	#endregion

	#region public_interface_IProvider

	public void Awake()
	{
	}

	public void Start()
	{
	}

	public void Destroy()
	{
	}

	#endregion
}
