/*
 * Quits the application when Escape is pressed or, if AllowClickExit is set, after MinNbClicks
 * mouse presses inside a square in the top-right corner of the screen. Each press starts a
 * one-shot timer that clears the count after ClickExitDelay seconds, so the presses must come
 * quickly. MakePermanent keeps the object across scene loads.
 */
using System.Timers;

using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts
{
	/// <seealso cref="MonoBehaviour" />
	public class Escape : MonoBehaviour
	{
		#region Fields
		
		public bool MakePermanent;
		
		public bool AllowClickExit;
		public float ClickExitZoneSize = 50.0f;
		public int MinNbClicks = 5;
		public float ClickExitDelay = 1.5f;
		
		private int _exitClicks;
		private Rect _exitZone;
		
		#endregion
		
		#region Events management
		
		[UsedImplicitly]
		private void Awake()
		{
			if (MakePermanent)
			{
				DontDestroyOnLoad(this.gameObject);
			}
			
			// Computed once from the screen width; GUI coordinates put y = 0 at the top, so this
			// is the top-right square.
			_exitZone = new Rect(Screen.width - ClickExitZoneSize, 0.0f, ClickExitZoneSize, ClickExitZoneSize);
		}
		
		[UsedImplicitly]
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Exit();
			}
		}

		[UsedImplicitly]
		private void OnGUI()
		{
			if (!AllowClickExit || Event.current.type != EventType.MouseDown ||
				!_exitZone.Contains(Event.current.mousePosition))
				return;
			// Interlocked because the timers reset the counter from a thread-pool thread; the
			// equality check quits on exactly the MinNbClicks-th press.
			if (System.Threading.Interlocked.Increment(ref _exitClicks) == MinNbClicks)
			{
				Exit();
			}
			var timer		= new Timer();
			timer.AutoReset = false;
			timer.Enabled	= true;
			timer.Interval	= ClickExitDelay * 1000.0f;
			// Each timer zeroes the count after its delay, so with the defaults all 5 presses must
			// fall within 1.5 seconds of the first one.
			timer.Elapsed	+= (sender, args) => { ((Timer) sender).Dispose(); System.Threading.Interlocked.Exchange(ref _exitClicks, 0); };
			timer.Start();
		}

		#endregion


		private static void Exit()
		{
			Application.Quit();
		}
	}
}
