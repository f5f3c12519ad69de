/*
 * Declares the writer event callbacks: input, start with an audio clip, pause, resume, end, and
 * each glyph.
 */
using UnityEngine;

namespace Fungus
{


/// Writer listener interface.

public interface IWriterListener
{
	
    void OnInput();

    void OnStart(AudioClip audioClip);

    void OnPause();

    void OnResume();

    void OnEnd();

    void OnGlyph();
}
}
