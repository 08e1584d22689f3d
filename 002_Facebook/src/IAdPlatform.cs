/*
 * Contract for a video ad provider: init, check, show, viewed event.
 */
using System;

interface IAdPlatform
{
	event Action<bool> VideoWasViewed;
	string Name { get; }
	
	void Init();
	bool HasVideo();
	void ShowVideo();
}
