/*
 * Records when named events happened and tests how long ago that was. Each stamp is stored in
 * PlayerPrefs as seconds since 1970 by the local clock, under a prefixed key. SetEventHappensNow
 * writes the stamp, and the IsTimePassed methods convert hours and minutes to seconds before
 * comparing against it.
 */
using System;
using UnityEngine;

namespace Game.Managers.TimeoutManager
{
    public class TimeoutManager
    {
        public bool IsEventHappens(string evt)
        {
            return PlayerPrefs.HasKey(GetEventKey(evt));
        }

        public bool IsTimePassedInSeconds(string evt, int seconds)
        {
            // An event that was never recorded counts as not passed; otherwise the gap must
            // strictly exceed the limit, e.g. stamp 1000, now 1061, limit 60 gives true.
            return IsEventHappens(evt) && SecondsSince1970() - PlayerPrefs.GetInt(GetEventKey(evt)) > seconds;
        }

        public void SetEventHappensNow(string evt)
        {
            PlayerPrefs.SetInt(GetEventKey(evt), SecondsSince1970());
        }

        private string GetEventKey(string evt)
        {
            return "tm_event_" + evt;
        }

        private int SecondsSince1970()
        {
            return (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public bool IsTimePassedInMinutes(string evt, int minutes)
        {
            return IsTimePassedInSeconds(evt, minutes * 60);
        }

        public bool IsTimePassedInHours(string evt, int hours)
        {
            // Hours become minutes here and seconds one step later, e.g. 2 hours becomes 120
            // minutes, then 7200 seconds.
            return IsTimePassedInMinutes(evt, hours * 60);
        }
    }
}
