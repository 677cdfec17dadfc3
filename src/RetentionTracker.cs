/*
 * Measures player retention. On the first construction it stores the install time, and it stores
 * the pause time whenever the app is paused. On resume, an absence of at least 300 seconds counts
 * as a new session. Each new session sends the day 1, 7 and 30 retention events once each, as soon
 * as enough time has passed since install. Dates are stored as JSON strings in the data store, and
 * a bool flag per day stops repeat events.
 */
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Six.Util;
using System;

public class RetentionTracker {
  /// <summary>
  /// Seconds the app must stay paused before a resume counts as a new session, which is 5 minutes.
  /// </summary>
  private const int SESSION_EXPIRE_DURATION = 300;
  private const string INSTALL_DATE_KEY = "install_date_key";
  private const string PAUSE_DATE_KEY = "pause_date_key";

  private readonly IDataStore _persistance;
  private readonly IAnalytics _analytics;

  public RetentionTracker(IDataStore persistance, IAnalytics analytics) {
    _persistance = persistance;
    _analytics = analytics;
    if (IsFirstLaunch())
      WriteInstallDate(DateTime.UtcNow);
  }

  private static int[] TRACKED_DAYS = new int[]{1, 7, 30};

  public void OnPause() {
    UnityEngine.Debug.Log("[RETEN] OnPause");
    WritePauseDate(DateTime.UtcNow);
  }

  public void OnResume() {
    UnityEngine.Debug.Log("[RETEN] OnResume");
    var pausedDate = ReadPauseDate();
    // A resume with no stored pause date does nothing, such as a resume that was not preceded by
    // OnPause.
    if (!pausedDate.HasValue) return;
    UnityEngine.Debug.Log("[RETEN] HasValue");
    var now = DateTime.UtcNow;
    // For example, a pause at 10:00:00 and a resume at 10:04:59 gives 299 seconds, so no retention
    // check runs. The pause date is deleted either way.
    if (HasSecondsPassed(pausedDate.Value, now, SESSION_EXPIRE_DURATION))
      TrackRetention();
    DeletePauseDate();
  }

  void TrackRetention() {
    var installDate = ReadInstallDate();
    var now = DateTime.UtcNow;
    foreach (var day in TRACKED_DAYS) {
      // For example, 8 days after install the day 1 and day 7 events go out if they are not
      // flagged yet, and day 30 waits.
      if (HasDaysPassed (installDate, now, day) && !HasSentEventForDay (day)) {
        SendDayRetentionEvent (day);
        // The flag is written right after sending, so each day's event is sent at most once across
        // launches.
        SaveDayEventSentKey (day);
        UnityEngine.Debug.Log("[RETEN] DAY " + day + "!!");
      }
    }
  }

  bool IsFirstLaunch() {
    return !_persistance.HasKey(INSTALL_DATE_KEY);
  }

  DateTime ReadInstallDate () {
    return Json.Deserialize<DateTime>(_persistance.GetString(INSTALL_DATE_KEY));
  }

  void WriteInstallDate (DateTime date) {
    UnityEngine.Debug.Log("[RETEN] " + Json.Serialize(date));
    _persistance.SetString(INSTALL_DATE_KEY, Json.Serialize(date), true);
  }

  bool HasDaysPassed (DateTime fromDate, DateTime toDate, int days) {
    return HasSecondsPassed(
      fromDate,
      toDate,
      FromDaysToSeconds(days)
    );
  }

  bool HasSecondsPassed (DateTime fromDate, DateTime toDate, double seconds) {
    return (toDate - fromDate).TotalSeconds >= seconds;
  }

  bool HasSentEventForDay (int day) {
    return _persistance.GetBool(GetPersistanceKeyForDay(day));
  }

  string GetPersistanceKeyForDay (int day) {
    // For day 7 this gives "retention_day_7_key".
    return "retention_day_" + day + "_key";
  }

  void SendDayRetentionEvent (int day) {
    _analytics.TrackEvent(GetEventNameForDay(day));
  }

  void SaveDayEventSentKey (int day) {
    _persistance.SetBool(GetPersistanceKeyForDay(day), true, true);
  }

  string GetEventNameForDay (int day) {
    return "Day_" + day + "_Retention";
  }

  double FromDaysToSeconds (int days) {
    // This is int arithmetic: 30 days is 2,592,000 seconds, which fits in an int.
    return days * 24 * 60 * 60;
  }

  void DeletePauseDate () {
    _persistance.Remove(PAUSE_DATE_KEY);
  }

  void WritePauseDate (DateTime pauseDate) {
    _persistance.SetString(PAUSE_DATE_KEY, Json.Serialize(pauseDate), true);
  }

  DateTime? ReadPauseDate () {
    if (!_persistance.HasKey(PAUSE_DATE_KEY))
      return null;
    return Json.Deserialize<DateTime>(_persistance.GetString(PAUSE_DATE_KEY));
  }
}
