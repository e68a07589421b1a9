// Stand-in for the Spine runtime (Spine): not the real plug-in; just what the game code calls.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// No skeleton data (art) ships, so every animation is blank and lasts 0 s.
	/// </summary>
	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; private set; }

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public float TimeScale { get; set; } = 1f;
		public float AnimationStart { get; set; }
		public float AnimationEnd { get; set; }

		public event AnimationState.TrackEntryDelegate Complete;

		internal TrackEntry next;
		internal float trackEnd = float.MaxValue;
		internal bool completed;

		public bool IsComplete
		{
			get { return TrackTime >= AnimationEnd - AnimationStart; }
		}

		public float AnimationTime
		{
			get
			{
				float duration = AnimationEnd - AnimationStart;
				if (Loop)
				{
					return duration == 0f ? AnimationStart : TrackTime % duration + AnimationStart;
				}
				return Math.Min(TrackTime + AnimationStart, AnimationEnd);
			}
		}

		internal void OnComplete()
		{
			completed = true;
			if (Complete != null)
			{
				Complete(this);
			}
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		const string EmptyAnimationName = "<empty>";

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			// Replacing the current entry also drops whatever was queued after it.
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				return SetAnimation(trackIndex, animationName, loop);
			}
			while (last.next != null)
			{
				last = last.next;
			}
			TrackEntry entry = NewEntry(animationName, loop);
			// A delay of 0 or less counts from the end of the entry before it.
			entry.Delay = delay <= 0f ? Math.Max(delay + last.AnimationEnd - last.AnimationStart, 0f) : delay;
			last.next = entry;
			return entry;
		}

		/// <summary>
		/// Each track gets an empty animation that ends the track after mixDuration.
		/// </summary>
		public void SetEmptyAnimations(float mixDuration)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				if (tracks[i] != null)
				{
					SetAnimation(i, EmptyAnimationName, false).trackEnd = mixDuration;
				}
			}
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < tracks.Count)
			{
				tracks[trackIndex] = null;
			}
		}

		/// <summary>
		/// Advances every track. A paused track (no time passing) does not move on.
		/// </summary>
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
				{
					continue;
				}
				float step = delta * entry.TimeScale;
				if (step <= 0f)
				{
					continue;
				}
				entry.TrackTime += step;
				// A non-looping entry completes once; a looping one each time it wraps, which for
				// a blank animation is every update.
				if (entry.IsComplete && (entry.Loop || !entry.completed))
				{
					entry.OnComplete();
					if (tracks[i] != entry)
					{
						continue;
					}
				}
				if (entry.next != null && entry.TrackTime >= entry.next.Delay)
				{
					tracks[i] = entry.next;
				}
				else if (entry.next == null && entry.TrackTime >= entry.trackEnd)
				{
					tracks[i] = null;
				}
			}
		}

		static TrackEntry NewEntry(string animationName, bool loop)
		{
			Animation animation = new Animation(animationName, 0f);
			return new TrackEntry { Animation = animation, Loop = loop, AnimationEnd = animation.Duration };
		}
	}

	public class Skeleton
	{
		public float R = 1f;
		public float G = 1f;
		public float B = 1f;
		public float A = 1f;
		public bool FlipX;

		string skinName;

		public void SetSkin(string skinName)
		{
			this.skinName = skinName;
		}
	}

	public class Event
	{
	}

	public class AtlasPage
	{
	}
}
