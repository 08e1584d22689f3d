// Stands in for the Google Mobile Ads SDK: requests are built and kept, but no ad ever loads.
namespace GoogleMobileAds.Api
{
    using System;
    using System.Collections.Generic;

    public class AdRequest
    {
        private AdRequest(List<string> testDevices)
        {
            TestDevices = testDevices;
        }

        public List<string> TestDevices { get; private set; }

        public class Builder
        {
            private readonly List<string> m_testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(m_testDevices));
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// A full-screen ad. There is no ad network here, so it never loads, never shows and so never
    /// raises AdClosed.
    /// </summary>
    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

#pragma warning disable CS0067 // no ad ever plays, so it is never raised
        public event EventHandler<EventArgs> AdClosed;
#pragma warning restore CS0067

        public string AdUnitId { get; private set; }

        public AdRequest Request { get; private set; }

        public bool Destroyed { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Request = request;
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }

        public void Destroy()
        {
            Destroyed = true;
        }
    }
}
