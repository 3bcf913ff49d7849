/*
 * Wraps one System.Timers.Timer with one stored callback. Call the constructor, then addListener,
 * then Start. Disposing stops the timer and releases it, and disposedValue turns repeated Dispose
 * calls into no-ops.
 */
using UnityEngine;
using System;
using System.Timers;

public class OblalinTimer : IDisposable
{
	private int _delayMS;
	private Action _onComplete;
	private bool _tickOnce;
	private Timer _oblalinTimer;

	#region IDisposable Support
	private bool disposedValue = false;

	public OblalinTimer(int delayInMilliseconds)
	{
		_delayMS = delayInMilliseconds;
		_oblalinTimer = new Timer(delayInMilliseconds);
	}

	/// <summary>
	/// Calling this again replaces the callback. Removing the handler before adding it keeps
	/// exactly one Elapsed subscription, because delegates bound to the same method and target
	/// compare equal.
	/// </summary>
	public void addListener(Action onTickComplete, bool tickOnce)
	{
		_onComplete = onTickComplete;
		_tickOnce = tickOnce;
		_oblalinTimer.Elapsed -= new ElapsedEventHandler(ElapsedEventHandler);
		_oblalinTimer.Elapsed += new ElapsedEventHandler(ElapsedEventHandler);
		// When tickOnce is true, AutoReset is false and the timer fires once. Otherwise it fires
		// every interval until it is stopped.
		_oblalinTimer.AutoReset = !tickOnce;
	}

	private void ElapsedEventHandler(object source, ElapsedEventArgs e)
	{
		_onComplete();
	}

	public void Start()
	{
		_oblalinTimer.Start();
	}

	public Timer getTimer()
	{
		return _oblalinTimer;
	}

	public void Stop()
	{
		_oblalinTimer.Stop();	
	}

	/// <summary>
	/// The timer is stopped and disposed but the field is kept, so this can run more than once.
	/// </summary>
	public void destroy()
	{
		if(_oblalinTimer != null)
		{
			_oblalinTimer.Stop ();
			_oblalinTimer.Dispose();
		}
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposedValue)
		{
			if (disposing)
			{
				destroy();
			}

			disposedValue = true;
		}
	}

	// This code added to correctly implement the disposable pattern.
	public void Dispose()
	{
		// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
		Dispose(true);
	}
	#endregion
}
