/*
 * Tutorial trigger for a story dialogue. ApplyDisplay fills the story display with the event's
 * Params and the talk config, so SetEvent and SetTalk must be called first. Valid advances the
 * dialogue and returns true when Next returns false.
 */
using UnityEngine;

public class TutorialTrigger_Story : ITutorialTrigger
{
	private TutorialStory _story;
	private StoryTalkConfig _talk;
	private TutorialEvent _event;

	public void ActiveTrigger()
	{
	}

	public void DeactiveTrigger()
	{
	}
	
	public TutorialTriggerConfig TriggerConfig { get; set; }

	public void Dispose()
	{
	}
	
	public void ApplyDisplay(TutorialDisplayBase display)
	{
		_story = display as TutorialStory;
		_story.SetTriggerHero(_event.Params);
		_story.SetContent(_talk);
		if (!_story.IsShow)
		{
			_story.Show();
		}
	}

	public void SetTalk(StoryTalkConfig config)
	{
		_talk = config;
	}

	public void UpdateTrigger()
	{
	}

	public void Execute()
	{
	}

	public bool Valid(TutorialActionType action)
	{
		return !_story.Next();
	}

	public void SetEvent(TutorialEvent e)
	{
		_event = e;
	}
}
