/*
 * Serializable holder for device, store and online locale and date data. Only the local fields are
 * filled here: GetLocalInfo reads them from PreciseLocale and the device clock.
 */
using System;
using Polyglot;
using UnityEngine;

[Serializable]
public class DeviceSystemInfo
{
    [Header("Device Info")]
    public string localLanguage;
    public string localRegion;
    public string localDateString;
    public string localCurrencySymbol;
    public DateTime localDateTime;

    [Header("Store Info")]
    public string storeCurrency;

    [Header("Online Info")]
    public string remoteDateString;
    public DateTime remoteDateTime;

    public string deviceModel;
    public string operatingSystem;

    public void GetLocalInfo()
    {
        localLanguage = PreciseLocale.GetLanguage();
        localRegion = PreciseLocale.GetRegion();
        localCurrencySymbol = PreciseLocale.GetCurrencySymbol();
        var date = DateTime.Now;
        // Day, month and year are written without zero padding and separated by literal slashes,
        // e.g. day 5 of month 3 gives "5/3/" followed by the year.
        localDateString = string.Format("{0}/{1}/{2}", date.Day, date.Month, date.Year);
        localDateTime = date;
    }
}
