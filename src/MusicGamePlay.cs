/*
 * Wraps this object's AudioSource in a Stop and Play state, so repeated Play or Stop calls are
 * ignored. The source is fetched on the first Play or Stop.
 */
using UnityEngine;

public class MusicGamePlay : MonoBehaviour
{
	private enum State
	{ Stop, Play }
	
    private AudioSource _audio;
    private State _myState;        
	
	private AudioSource Audio
	{
		get
		{
			if( _audio == null )
				_audio = GetComponent<AudioSource>();
			
			return _audio;
		}
	}

	public void Start()
	{
		
	}
	
	public bool IsPlaying
	{
		get { return _myState != State.Stop; }
	}
	
	public void Stop()
	{
		if( _myState == State.Play )
		{
			_myState = State.Stop;
			Audio.Stop();
		}
	}
	
	/// <summary>
	/// Until the source has been fetched, reading returns 0 and writing is ignored.
	/// </summary>
	public float Volume
	{
		get {
			if(_audio == null)
				return 0;
			return Audio.volume;
			}
		set {
			if(_audio != null)
				Audio.volume = value;
			}
	}

	public void Play()
	{
		if(_myState == State.Stop )
		{
			_myState = State.Play;			
			Audio.Play();
		}			
	}
}
