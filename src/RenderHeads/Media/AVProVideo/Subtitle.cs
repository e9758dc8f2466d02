/*
 * Holds one subtitle's text with its start and end times, and tests a time against them.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public class Subtitle
	{
		public int index;
		public string text;
		public int timeStartMs;
		public int timeEndMs;

		public Subtitle ()
		{

		}

		public bool IsBefore (float time)
		{
			return time > this.timeStartMs && time > this.timeEndMs;
		}

		public bool IsTime (float time)
		{
			return time >= this.timeStartMs && time < this.timeEndMs;
		}

	}
}
