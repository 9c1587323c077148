/*
 * Quits on the Escape key or, if AllowClickExit is set, after MinNbClicks presses in a top-right
 * screen square; each counted press starts a one-shot timer zeroing the count after ClickExitDelay
 * seconds.
 */
using System.Timers;
using UnityEngine;

namespace Assets.Navigation.Scripts
{
	/// <summary>
	/// Quitter l'application sur touche escape ou sur X cliques sur un espace réservé.
	/// </summary>
	public class Escape : MonoBehaviour
	{
		public bool		AllowClickExit;
		public float	ClickExitZoneSize =		50f;
		public int		MinNbClicks =			5;
		public float	ClickExitDelay =		1.5f;
	
		private int		_exitClicks;
		private Rect	_exitZone;
	
		private void Awake()
		{
			_exitZone = new Rect(Screen.width - ClickExitZoneSize, 0, ClickExitZoneSize, ClickExitZoneSize);
		}
		private void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Exit();
			}
		}
		private void OnGUI()
		{
			if(!AllowClickExit || Event.current.type != EventType.MouseDown || !_exitZone.Contains(Event.current.mousePosition))
				return;
		
			// Interlocked because the timers zero the count on another thread; exit fires only
			// when this press brings the count exactly to MinNbClicks.
			if(System.Threading.Interlocked.Increment(ref _exitClicks) == MinNbClicks)
			{
				Exit();
			}
		
			var timer = new Timer
			{
				AutoReset = false,
				Enabled = true,
				Interval = ClickExitDelay*1000
			};
			timer.Elapsed += (sender, args) =>
			  {
				  ((Timer)sender).Dispose();
				  System.Threading.Interlocked.Exchange(ref _exitClicks, 0);
			  };
			timer.Start();
		}
	
		private void Exit()
		{
			Application.Quit();
		}
	}
}
