/*
 * Drives the two child audio sources, Intro and Music, through Stop, Intro and Music states. Play
 * starts the intro, Update polls its sample position and starts the music as the intro ends, and
 * Stop halts both. The children are looked up on first property access.
 */
using UnityEngine;

// Plays the Music or, if defined, an Intro followed with the Music.
public class MusicBoss : MonoBehaviour
{
	private enum State
	{ Stop, Intro, Music }
	
    private AudioSource _intro;
    private AudioSource _music;
    private State _myState;        
	private bool _canChangeIntro;
	
	private AudioSource Intro
	{
		get
		{
			if( _intro == null )
				Init();
			
			return _intro;
		}
	}

	private AudioSource Music
	{
		get
		{
			if( _music == null )
				Init();
			
			return _music;
		}
	}
		
	private void Init()
	{			
		_intro 		= transform.FindChild("Intro").GetComponent<AudioSource>();
		_music 		= transform.FindChild("Music").GetComponent<AudioSource>();
	}	
	
    void Update()
    {
        switch (_myState)
        {
			case State.Intro:
				// The wrap-to-zero test below only counts once the intro has actually advanced, so
				// the zero position before playback starts is not taken as its end.
				if(_intro.timeSamples > 0)
					_canChangeIntro = true;
				
				// Switches within 15000 samples of the clip's end, or once the position has
				// returned to 0 after advancing.
				if(_intro.timeSamples > _intro.clip.samples - 15000
					|| (_canChangeIntro && _intro.timeSamples == 0) )
				{
					_myState = State.Music;
					_music.Play();
					_canChangeIntro = false;
				}
				break;
			case State.Music:
				break;
        }
    }
	
	public bool IsPlaying
	{
		get { return _myState != State.Stop; }
	}
	
	public void Stop()
	{
		if( _myState != State.Stop )
		{
			_myState = State.Stop;
			_intro.Stop();
			_music.Stop();
		}
	}

	public void Play()
	{
		if(_myState == State.Stop )
		{
			_canChangeIntro = false;
			_myState = State.Intro;			
			Intro.Play();
		}			
	}
}
