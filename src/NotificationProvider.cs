/*
 * Schedules local Android reminders that fire one, three and seven days after the app goes to the
 * background, and cancels them when it comes back. Init reads the enabled flag and the three
 * stored fire times, clears every pending notification, then cancels and hooks OnPause into the
 * scene's pause events. On pause while enabled, each reminder is scheduled with a random message
 * and its fire time is recorded; on resume, CancelAll withdraws those still in the future. Destroy
 * unhooks, cancels, reschedules when enabled and writes the fire times back to the DB, so Init on
 * the next launch knows which reminders may still be pending.
 */
using System;
using UnityEngine;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;

using Area730.Notifications;

/// <summary>
/// Daily Omniquide consolation notification
/// </summary>

///Directives to accomplish this :
/// - Send a globalnotification for both the D1/D3/D7 messages, they would broadcast and ignore any notification, let it be
/// - Set daily notification for levels that would broadcast daily but not once per day
/// - Annulate D1 D3 D7 notifications whenever the user opens the app
/// - Update timestamps accordingly, only for d1d3d7
 
internal class NotificationProvider : IProvider, Notification
{
	/// <summary>
	/// Fixed ids let CancelAll withdraw each reminder by id, and a new schedule for the same day
	/// uses the same id.
	/// </summary>
	private const int ID_1D_NOTIFICATION                = 1;
	private const int ID_3D_NOTIFICATION                = 3;
	private const int ID_7D_NOTIFICATION                = 7;
    /// <summary>
    /// The level notification has its own id, which CancelAll does not touch.
    /// </summary>
    private const int DAILY_CHALLENGE_NOTIFICATION =    100;

	private const string KEY_INITED                     = "n_initialized";
	private const string KEY_D1_TIMESTAMP               = "n_day1timestamp";
	private const string KEY_D3_TIMESTAMP               = "n_day3timestamp";
	private const string KEY_D7_TIMESTAMP               = "n_day7timestamp";
	private const string KEY_DAILY_CHALLENGE_TIMESTAMP  = "n_dailychallengetimestamp";
    private const string KEY_ENABLED_SETTING            = "notifications_enabled";

    //Default minute timing for d1d3d7 notifications
    private const double dailyChallengeNotificationMinutes	= 	     1440;	//1 day = 1440 minutes
	private const double d1NotificationMinutes              =        1440;	//1 day = 1440 minutes
	private const double d3NotificationMinutes              =        4320;   //3 days = 4320 minutes
	private const double d7NotificationMinutes              =    10080;      //7 days = 10080 minutes
	
    /// <summary>
    /// Backing field, loaded in Init with true as the default when no setting is stored.
    /// </summary>
    private bool _isEnabled;

	/// <summary>
	/// Fire times from Util.GetTimestampFromDateTime; 0 after a cancel or when nothing was stored.
	/// </summary>
	long dailychallengestamp; 
	long day1timestamp;
    long day3timestamp;
    long day7timestamp;

    private string[] day1Strings = new string[]{"You haven't played Six! today","Six! it like yesterday","Play Six! Now!"};
    private string[] day3Strings = new string[]{"It's been a while :(","It has been 3 days since you played Six!"};
    private string[] day7Strings = new string[]{"It has been a long time since you played Six!","A week has past since you last played Six!", "Someone somewhere achieved more score than you"};

    public bool isEnabled
    {
        get
        { 
            return _isEnabled;
        }
        set
        {
            // Logs and writes only on a real change, so setting the same value again does nothing.
            if( value != _isEnabled )
            {
                Debug.Log( "[NotificationProvider] " + ( value ? "Enabling" : "Disabling" ) + " notifications!"  );
                _isEnabled = value;
                GameServices.GetDB().SetBool( KEY_ENABLED_SETTING, _isEnabled, true );
            }
        }
    }

	public void RegisterNotificationService()
	{
	}

    public void Awake ()
	{
	}
	
	public void Start()
	{
	}
	
	public void Init ()
	{
        _isEnabled = GameServices.GetDB().GetBool( KEY_ENABLED_SETTING, true );

        // Defaults of 0 make CancelAll skip a reminder that was never stored.
        day1timestamp = GameServices.GetDB().GetLong(KEY_D1_TIMESTAMP, 0L);
        day3timestamp = GameServices.GetDB().GetLong(KEY_D3_TIMESTAMP, 0L);
        day7timestamp = GameServices.GetDB().GetLong(KEY_D7_TIMESTAMP, 0L);
		// Clears every pending Android notification, including the level one, before StartService
		// runs.
		AndroidNotifications.clearAll();

		StartService();
	}

    private void StartService(){
        CancelAll();
        SceneAttachment.AddPauseListener(OnPause);
    }

	
	public void Destroy()
	{
        SceneAttachment.RemovePauseListener(OnPause);
    	CancelAll();
    	// Reschedules on shutdown only while enabled, like OnPause.
    	if(isEnabled)
    	{
    	SetNotifications();
    	}

    	// Written after rescheduling, so the stored times match the reminders just set.
    	GameServices.GetDB().SetLong(KEY_D1_TIMESTAMP, day1timestamp, true);
    	GameServices.GetDB().SetLong(KEY_D3_TIMESTAMP, day3timestamp, true);
    	GameServices.GetDB().SetLong(KEY_D7_TIMESTAMP, day7timestamp, true);
    }



    /// For situations when notifications are scheduled on app runtime
    private void SetNotifications()
    {
        SendDayNotifications();
    }

    /// Catch pause events to set notifications accordingly
    public void OnPause(bool pauseStatus)
    {
        // Pausing while enabled schedules; any other call, including resume or a pause while
        // disabled, cancels the day reminders.
        if(pauseStatus && isEnabled)
        {
        SetNotifications();
        }else{
        CancelAll();
        }
    }

    private void SendDayNotifications()
    {
        Send1dNotification();
        Send3dNotification();
        Send7dNotification();
    }

    public void SetDailyLevelNotifications()
    {  
        string txt = "New Levels are available";     
        // Schedules under id 100 one day ahead; calling again before it fires schedules id 100
        // again.
        DateTime now = DateTime.Now.AddMinutes(dailyChallengeNotificationMinutes);
        dailychallengestamp = Util.GetTimestampFromDateTime(now);
        SendTimedNotification(now, txt, DAILY_CHALLENGE_NOTIFICATION);
    }

	[System.Diagnostics.Conditional("UNITY_IPHONE")]
	private void ClearBadge()
	{
	}

	private void CancelAll()
	{
		// Only reminders whose fire time is still ahead are cancelled, since past ones have
		// already shown; zeroing the field stops a second cancel.
		if(day1timestamp > Util.GetTime())
		{
			AndroidNotifications.cancelNotification(ID_1D_NOTIFICATION);
            day1timestamp = 0;
		}
		
 		if(day3timestamp > Util.GetTime())
		{
			AndroidNotifications.cancelNotification(ID_3D_NOTIFICATION);
            day3timestamp = 0;
		}
		
		if(day7timestamp > Util.GetTime())
		{
			AndroidNotifications.cancelNotification(ID_7D_NOTIFICATION);
            day7timestamp = 0;
		}
	}

    private void Send1dNotification()
    {
        // The int Range excludes its upper bound, so with three strings randIndex is 0..3; 3, one
        // chance in four, picks the high-score message, and otherwise a fresh random index picks
        // one of the three lines.
        int randIndex = UnityEngine.Random.Range(0,day1Strings.Length+1);
        string txt = string.Empty;
        if(randIndex == day1Strings.Length)
        {
            txt = "Beat your score " + GameServices.GetDB().GetInt(GameConfig.HIGH_SCORE_KEY, 0);
        }
        else
        { 
            txt = day1Strings[UnityEngine.Random.Range(0,day1Strings.Length)];
        }

        // Example: paused at 20:00, this fires at 20:00 the next day, and day1timestamp records
        // that moment.
        DateTime now = DateTime.Now.AddMinutes(d1NotificationMinutes);
        day1timestamp = Util.GetTimestampFromDateTime(now);              
        SendTimedNotification(now, txt, ID_1D_NOTIFICATION);
    }

    private void Send3dNotification()
    {
        string txt = day3Strings[UnityEngine.Random.Range(0,day3Strings.Length)];
        DateTime now = DateTime.Now.AddMinutes(d3NotificationMinutes);
        day3timestamp = Util.GetTimestampFromDateTime(now);              
        SendTimedNotification(now, txt, ID_3D_NOTIFICATION);
    }

    private void Send7dNotification()
    {
        string txt = day7Strings[UnityEngine.Random.Range(0,day7Strings.Length)];
        DateTime now = DateTime.Now.AddMinutes(d7NotificationMinutes);
        day7timestamp = Util.GetTimestampFromDateTime(now);
        SendTimedNotification(now, txt, ID_7D_NOTIFICATION);
    }

    private void SendTimedNotification (DateTime targetTime, string body, int id)
	{
        string title = "Six!";
        var builder = new NotificationBuilder(id, title, body);
        builder.setDefaults(-1)
        .setAlertOnlyOnce(true)
        .setAutoCancel(true)
        .setDelay(targetTime.Subtract(System.DateTime.Now))
        .setTicker(body)
        .setLargeIcon("ic_launcher")
        .setSmallIcon("ic_stat_white_icon");

        AndroidNotifications.scheduleNotification(builder.build());
	}
}
