/*
 * Wall-clock countdown that subclasses extend through OnStart, OnUpdate and OnReady. Start stamps
 * the start and ready times from DateTime.Now and enters InProgress. Update measures elapsed ticks
 * against the interval, and once the ratio reaches 1, Check switches to Ready and calls OnReady.
 * Progress comes from the system clock, so the frame delta only reaches OnUpdate.
 */
using UnityEngine;
using System;
using System.Text;

namespace World
{
	public class CoolDown
	{		
		#region Temp Variables
		
		DateTime ctime;
		float curdeltaTicks;
		
		#endregion
		
		private StringBuilder m_sb = new StringBuilder();
		
		#region CoolDown State
		
		/// <summary>
		/// InProgress is the enum's zero value, so the parameterless constructor leaves the timer
		/// InProgress.
		/// </summary>
		public enum State
		{
			InProgress,
			Ready
		}
		public State CState { get; set; }
		
		public bool Ready { get { return CState == State.Ready ? true : false; } }
		
		#endregion
		
		#region Init
		
		public CoolDown()
		{
		}
		
		public CoolDown(TimeSpan interval)
		{
			Interval = interval;
			CState = State.Ready;
		}
		
		#endregion
		
		#region Params/General
		
		public TimeSpan Interval { get; private set; }
		
		public void Start()
		{
			CState = State.InProgress;

			STime = DateTime.Now;
			ctime = DateTime.Now;
			RTime = STime + Interval;
			
			// Holds the total ticks of the interval as a float; for 12 hours this is
			// 432,000,000,000, and Percent divides the elapsed ticks by it.
			dTicks = (RTime.Ticks - STime.Ticks);
			Percent = 0;
			
			OnStart();
		}
		
		protected virtual void OnStart()
		{
			
		}
		
		public string Remains
		{
			get 
			{ 
				var res = RTime - ctime;
				
				m_sb = new StringBuilder();
				// Uses the Hours, Minutes and Seconds components, so whole days are dropped and
				// single digits get a leading zero, as in 01:05:09. ctime changes only in Start
				// and Update, so the text is only as current as the last Update.
				m_sb = res.Hours.ToString().Length == 1 ? m_sb.Append("0").Append(res.Hours) : m_sb.Append(res.Hours);
				m_sb.Append(":");
				m_sb = res.Minutes.ToString().Length == 1 ? m_sb.Append("0").Append(res.Minutes) : m_sb.Append(res.Minutes);
				m_sb.Append(":");
				m_sb = res.Seconds.ToString("f0").Length == 1 ? m_sb.Append("0").Append(res.Seconds) : m_sb.Append(res.Seconds);
				
				return m_sb.ToString(); 
			}
		}
		
		/// <summary>
		/// Производство = ВРЕМЯ ТАЙМЕРА
		/// </summary>
		public string ProduceTime
		{
			get 
			{ 
				var res = Interval;
				
				m_sb = new StringBuilder();
				m_sb = res.Hours.ToString().Length == 1 ? m_sb.Append("0").Append(res.Hours) : m_sb.Append(res.Hours);
				m_sb.Append(":");
				m_sb = res.Minutes.ToString().Length == 1 ? m_sb.Append("0").Append(res.Minutes) : m_sb.Append(res.Minutes);
				m_sb.Append(":");
				m_sb = res.Seconds.ToString("f0").Length == 1 ? m_sb.Append("0").Append(res.Seconds) : m_sb.Append(res.Seconds);
				
				return m_sb.ToString(); 
			}
		}
		
		public float dTicks { get; private set; }
		public float Percent { get; private set; }
		
		public void Update(float deltat)
		{
			if(CState != State.InProgress) {return;}
			
			ctime = DateTime.Now;
			
			curdeltaTicks = (ctime.Ticks - STime.Ticks);
			
			// Example: 3 hours into a 12-hour interval, Percent is 0.25.
			Percent = (curdeltaTicks / dTicks);
			
			if(1 <= Percent) {Check();}
			
			OnUpdate(deltat);
		}
		
		protected virtual void OnUpdate(float deltat)
		{
			
		}
		
		#endregion
		
		public DateTime RTime { get; private set; }
		public DateTime STime { get; private set; }
		public void Get()
		{
			// Restarts only when the timer is not running; a call made during a countdown is
			// ignored.
			if(CState == State.InProgress) { return; }
			Start();
		}
		
		public void Check()
		{
			if(CState != State.InProgress) { return; }
			
			DateTime now = DateTime.Now;
			if(RTime.Ticks < now.Ticks)
			{
				//Ready
				CState = State.Ready;
				OnReady();
			}
		}
		
		protected virtual void OnReady()
		{
			
		}
	}
}
