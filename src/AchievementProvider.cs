/*
 * Tracks game achievements against the platform game service. The array passed to the constructor
 * waits in _awaitingAchievements until the first reported-achievement load succeeds. Only then is
 * it moved into achievements, with each currentValue rebuilt from the cloud percentage. Start
 * triggers that load at once if the player is already authenticated, or else on the OnAuthenticate
 * event. Until the load finishes, achievements is null, and AddProgress and SetProgress discard
 * their value and only ask for a sync. After that, progress changes go to incomplete achievements
 * only and are reported to the platform through Social.ReportProgress.
 */
using System;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameService;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementProvider
	: IAchievementService, IProvider
{
	#region private_data

	/// <summary>
	/// Non-null only between construction and the first completed sync.
	/// </summary>
	Achievement[] _awaitingAchievements;

	#endregion

	#region constructors

	public AchievementProvider(Achievement[] achievements)
	{
		_awaitingAchievements = achievements;
	}

	#endregion

	#region public_interface_IAchievementService

	/// <summary>
	/// Adds value to every incomplete incremental achievement whose enum has the same integer value
	/// as type. Convert.ToInt32 compares the underlying numbers, so two different enum types with
	/// equal values both match. Non-incremental achievements ignore this call.
	/// </summary>
	public void AddProgress(Enum type, int value)
	{
		if(achievements == null)
		{
			if(GameServices.GetGameService().isAuthenticated)
			{
				SyncGameServiceAchievements();
			}
			
			return;
		}
		
		var filteredAchievements = incompleteAchievements.Where(ach => Convert.ToInt32(ach.type) == Convert.ToInt32(type));
		foreach(var ach in filteredAchievements)
		{
			if (!ach.isIncremental)
				continue;
			
			ach.currentValue += value;
			Social.ReportProgress(ach.socialID, ach.progress, success => Debug.Log($"[ACH] {ach.socialID} Report progress success? {success}"));
		}
	}

	/// <summary>
	/// For incremental matches, the value replaces the progress. A non-incremental match is
	/// reported only once value reaches its target; it is then set to exactly the target, so it
	/// reports 100.
	/// </summary>
	public void SetProgress(Enum type, int value)
	{
		if(achievements == null)
		{
			if(GameServices.GetGameService().isAuthenticated)
			{
				SyncGameServiceAchievements();
			}
			return;
		}
		
		var filteredAchievements = incompleteAchievements.Where(ach => Convert.ToInt32(ach.type) == Convert.ToInt32(type)).ToArray();
		foreach(var ach in filteredAchievements)
		{
			if (ach.isIncremental)
			{
				ach.currentValue = value;
				Social.ReportProgress(ach.socialID, ach.progress, success => Debug.Log($"[ACH] {ach.socialID} Report progress success? {success}"));
			}
			else if (value >= ach.targetValue)
			{
				ach.currentValue = ach.targetValue;
				Social.ReportProgress(ach.socialID, ach.progress, success => Debug.Log($"[ACH] {ach.socialID} Report progress success? {success}"));
			}
		}
	}

	#endregion

	#region public_interface_IProvider

	public Achievement[] achievements { get; private set; }

	public Achievement[] completedAchievements
	{
		get
		{
			return achievements == null ? null : achievements.Where(ach => ach.isCompleted).ToArray();
		}
	}

	public Achievement[] incompleteAchievements
	{
		get
		{
			return achievements == null ? null : achievements.Where(ach => !ach.isCompleted).ToArray();
		}
	}

	#endregion

	#region public_interface_IProvider

	public void Awake()
	{
	}

	/// <summary>
	/// If Start runs while the player is already authenticated, the provider never subscribes, so
	/// Destroy's unsubscribe has nothing to remove.
	/// </summary>
	public void Start()
	{
		IGameService gameServices = GameServices.GetGameService();
		
		if(gameServices.isAuthenticated)
		{
			SyncGameServiceAchievements();
		}
		else
		{
			gameServices.OnAuthenticate += HandleOnAuthenticate;
		}
	}

	public void Destroy()
	{
		GameServices.GetGameService().OnAuthenticate -= HandleOnAuthenticate;
	}

	#endregion

	#region private_methods

	void HandleOnAuthenticate (object sender, EventArgs e)
	{
		SyncGameServiceAchievements();
	}

	/// <summary>
	/// Returns only when both arrays are null. After the first load, achievements stays set, so
	/// later calls reload cloud progress over local values.
	/// </summary>
	void SyncGameServiceAchievements()
	{
		if(achievements == null && _awaitingAchievements == null)
			return;
		
		GameServices.GetGameService().LoadReportedAchievements(delegate(IAchievement[] loadedAchievements)
		{
			if(_awaitingAchievements != null)
			{
				achievements = _awaitingAchievements;
				_awaitingAchievements = null;
			}
			
			foreach(var cloudAch in loadedAchievements)
			{
				Achievement match = achievements.FirstOrDefault(a => a.socialID == cloudAch.id);
				if(match != null)
				{
					// Converts the cloud percentage back to a count and rounds down, so 45.5% of a
					// target of 20 gives 9.1 and becomes 9.
					match.currentValue = Mathf.FloorToInt((float)(cloudAch.percentCompleted/100.0*match.targetValue));
				}
			}
		});
	}

	#endregion
}
