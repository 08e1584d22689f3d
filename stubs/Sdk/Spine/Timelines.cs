// Stands in for the Spine runtime's timelines (spine-csharp): keyed values that move bones over an animation's time.
namespace Spine
{
    public abstract class CurveTimeline
    {
        private readonly int m_frameCount;

        protected CurveTimeline(int frameCount)
        {
            m_frameCount = frameCount;
        }

        public int FrameCount { get { return m_frameCount; } }

        /// <summary>
        /// The eased percent between key frameIndex and the next one. Every segment here is linear,
        /// so the percent comes back unchanged.
        /// </summary>
        public float GetCurvePercent(int frameIndex, float percent)
        {
            return percent;
        }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
    }

    /// <summary>
    /// frames holds triples [time, x, y]; x and y are offsets from the bone's setup position.
    /// </summary>
    public class TranslateTimeline : CurveTimeline
    {
        internal int boneIndex;
        internal float[] frames;

        public TranslateTimeline(int frameCount)
            : base(frameCount)
        {
            frames = new float[frameCount * 3];
        }

        public int BoneIndex { get { return boneIndex; } set { boneIndex = value; } }

        public float[] Frames { get { return frames; } set { frames = value; } }

        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (time < frames[0])
                return;
            Bone bone = skeleton.bones.Items[boneIndex];
            float x = frames[frames.Length - 2];
            float y = frames[frames.Length - 1];
            if (time < frames[frames.Length - 3])
            {
                int next = Animation.binarySearch(frames, time, 3);
                float previousTime = frames[next - 3];
                float percent = (time - previousTime) / (frames[next] - previousTime);
                percent = GetCurvePercent(next / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));
                x = frames[next - 2] + (frames[next + 1] - frames[next - 2]) * percent;
                y = frames[next - 1] + (frames[next + 2] - frames[next - 1]) * percent;
            }
            bone.x += (bone.data.x + x - bone.x) * alpha;
            bone.y += (bone.data.y + y - bone.y) * alpha;
        }
    }
}
