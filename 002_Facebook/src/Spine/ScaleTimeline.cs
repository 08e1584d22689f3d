/*
 * Keys one bone's scale as (time, x, y) triples in the array inherited from TranslateTimeline.
 * Keyed values multiply the bone's setup scale, and the bone moves toward that target by alpha.
 */
namespace Spine
{
	public class ScaleTimeline : TranslateTimeline
	{
		public ScaleTimeline(int frameCount)
			: base(frameCount)
		{
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
		{
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];

			// The last key's time sits three slots from the end.
			if (time >= frames[frames.Length - 3]) { // Time is after last frame.
				// Setup scaleX 2 and key 1.5 give a target of 3. With a current scale of 2 and
				// alpha 0.5, the result is 2.5.
				bone.scaleX += (bone.data.scaleX * frames[frames.Length - 2] - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * frames[frames.Length - 1] - bone.scaleY) * alpha;
				return;
			}

			// Interpolate between the last frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 3);
			// frameIndex is the next key's time slot. The two slots before it are the previous x
			// and y, and +1 and +2 are the next x and y.
			float prevX = frames[frameIndex - 2];
			float prevY = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			float percent = 1 - (time - frameTime) / (frames[frameIndex - 3] - frameTime);
			// The curve index frameIndex / 3 - 1 is the previous key. The percent is clamped to
			// 0..1 first.
			percent = GetCurvePercent(frameIndex / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			bone.scaleX += (bone.data.scaleX * (prevX + (frames[frameIndex + 1] - prevX) * percent) - bone.scaleX) * alpha;
			bone.scaleY += (bone.data.scaleY * (prevY + (frames[frameIndex + 2] - prevY) * percent) - bone.scaleY) * alpha;
		}
	}
}
