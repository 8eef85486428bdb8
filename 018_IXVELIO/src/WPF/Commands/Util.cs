/*
 * Keeps WPF command states fresh by running a DispatcherTimer that asks CommandManager to query
 * CanExecute again on every tick.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXVELIO.WPF.Commands
{
	public class Util
	{
		public Util()
		{
		}


		public class InvalidateRequerySuggestedByTimer
		{

			static InvalidateRequerySuggestedByTimer instance;

			const int DEFAULT_TIME_INTERVAL = 200;
			DispatcherTimer timer;

			/// <summary>
			/// Creates the shared instance on the first call, so only that call's interval counts
			/// and later arguments are ignored; the public constructor still allows extra
			/// instances, each with its own timer.
			/// </summary>
			public
			static InvalidateRequerySuggestedByTimer Instance(TimeSpan? timerInterval = null)
			{
				if (instance == null)
				{
					instance = new InvalidateRequerySuggestedByTimer(timerInterval);
				}

				return instance;
			}
			public InvalidateRequerySuggestedByTimer(TimeSpan? timerInterval = null)
			{
				if(timerInterval == null) timerInterval = TimeSpan.FromMilliseconds(DEFAULT_TIME_INTERVAL);
				// Starts at once; with the default 200 ms, CanExecute is queried again about five
				// times a second on the creating thread's dispatcher.
				timer = new DispatcherTimer()
				{
					Interval = timerInterval.Value,
					IsEnabled = true,
				};
				timer.Tick += timer_Tick;
			}

			private void timer_Tick(object sender, EventArgs e)
			{
				CommandManager.InvalidateRequerySuggested();
			}
		}

	}
}
