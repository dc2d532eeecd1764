/*
 * Lists audio manager states: idle, recording, playing or paused.
 */
namespace EvviRel.AppBase;

public enum AudioManagerStatus
{
	Idle,
	Recording,
	Playing,
	Paused
}
