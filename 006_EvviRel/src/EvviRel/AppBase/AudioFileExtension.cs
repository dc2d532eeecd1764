/*
 * Names three audio file extensions as enum values: aac, m4a and wav.
 */
namespace EvviRel.AppBase;

public enum AudioFileExtension
{
	aac,
	m4a,
	wav
}
