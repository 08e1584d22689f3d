// Stands in for the Spine runtime's skeleton model (spine-csharp): skeletons, bones and animations hold names and values and draw nothing.
namespace Spine
{
    using System;
    using System.Collections.Generic;

    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
                Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }
    }

    /// <summary>
    /// An event keyed in an animation; timelines receive the list of fired ones.
    /// </summary>
    public class Event
    {
    }

    /// <summary>
    /// A bone's setup pose.
    /// </summary>
    public class BoneData
    {
        internal string name;
        internal float x, y, rotation, scaleX = 1, scaleY = 1;

        public BoneData(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }
    }

    /// <summary>
    /// A bone's current pose, starting at its setup pose.
    /// </summary>
    public class Bone
    {
        internal BoneData data;
        internal float x, y, rotation, scaleX, scaleY;

        public Bone(BoneData data)
        {
            this.data = data;
            x = data.x;
            y = data.y;
            rotation = data.rotation;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
        }

        public BoneData Data { get { return data; } }
    }

    public class Animation
    {
        internal string name;
        internal float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float Duration { get { return duration; } }

        /// <summary>
        /// values holds keys of step floats each, the key's time first, in ascending time. Returns
        /// the index of the time of the first key later than target (callers have checked that
        /// one exists, and that target is not before the first key).
        /// </summary>
        internal static int binarySearch(float[] values, float target, int step)
        {
            int low = 0;
            int high = values.Length / step - 1;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (values[middle * step] > target)
                    high = middle;
                else
                    low = middle + 1;
            }
            return low * step;
        }
    }

    public class SkeletonData
    {
        private readonly List<BoneData> m_bones = new List<BoneData>();
        private readonly List<Animation> m_animations = new List<Animation>();

        public List<BoneData> Bones { get { return m_bones; } }

        public List<Animation> Animations { get { return m_animations; } }
    }

    public class Skeleton
    {
        internal SkeletonData data;
        internal ExposedList<Bone> bones = new ExposedList<Bone>();

        /// <summary>
        /// A skeleton in the setup pose of data.
        /// </summary>
        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (BoneData boneData in data.Bones)
                bones.Add(new Bone(boneData));
        }

        public SkeletonData Data { get { return data; } }

        public ExposedList<Bone> Bones { get { return bones; } }
    }
}
