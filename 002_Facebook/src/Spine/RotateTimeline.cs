/*
 * Keys one bone's rotation as (time, angle) pairs in a flat array. Apply finds the pair of keys
 * around the given time, eases between them with the inherited curve, and blends the result into
 * bone.rotation by alpha. All angles are relative to the bone's setup rotation, and deltas are
 * wrapped to the shorter arc.
 */
namespace Spine
{
	public class RotateTimeline : CurveTimeline
	{
		/// <summary>
		/// Offsets from the index binarySearch returns: -2 is the previous key's time and +1 is the
		/// next key's angle.
		/// </summary>
		protected const int PREV_FRAME_TIME = -2;
		protected const int FRAME_VALUE = 1;

		internal int boneIndex;
		internal float[] frames;

		public int BoneIndex { get { return boneIndex; } set { boneIndex = value; } }
		public float[] Frames { get { return frames; } set { frames = value; } }

		public RotateTimeline (int frameCount)
			: base(frameCount) {
			// Two floats per key, so 4 keys need 8 slots.
			frames = new float[frameCount << 1];
		}

		/// <summary>
		/// Key 3 writes slots 6 and 7.
		/// </summary>
		public void SetFrame (int frameIndex, float time, float angle) {
			frameIndex *= 2;
			frames[frameIndex] = time;
			frames[frameIndex + 1] = angle;
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];

			if (time >= frames[frames.Length - 2]) { // Time is after last frame.
				// Setup 0, key 350 and current 10 give 340, which wraps to -20, so the bone turns
				// back 20 degrees instead of forward 340.
				float amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
				while (amount > 180)
					amount -= 360;
				while (amount < -180)
					amount += 360;
				bone.rotation += amount * alpha;
				return;
			}

			// Interpolate between the last frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 2);
			// frameIndex is the time slot of the next key, so the slot before it holds the
			// previous key's angle.
			float prevRotation = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			// Previous time 1, next time 2 and time 1.25 give 1 - (-0.75 / -1) = 0.25. The curve
			// index (frameIndex >> 1) - 1 is the previous key.
			float percent = 1 - (time - frameTime) / (frames[frameIndex + PREV_FRAME_TIME] - frameTime);
			percent = GetCurvePercent((frameIndex >> 1) - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			float amount2 = frames[frameIndex + FRAME_VALUE] - prevRotation;
			while (amount2 > 180)
				amount2 -= 360;
			while (amount2 < -180)
				amount2 += 360;
			// The key delta was wrapped to the shorter arc. The gap to the current rotation is
			// wrapped again before blending.
			amount2 = bone.data.rotation + (prevRotation + amount2 * percent) - bone.rotation;
			while (amount2 > 180)
				amount2 -= 360;
			while (amount2 < -180)
				amount2 += 360;
			bone.rotation += amount2 * alpha;
		}
	}
}
