/*
 * Generic base that pairs a serialized ConfigId with a non-serialized config of type T; the
 * parameterless constructor sets ConfigId to -1.
 */
using FullSerializer;
using UserData.Settings;

namespace GameData.Progress
{
    public abstract class Progress<T> where T : Config
    {
        public int ConfigId { get; set; }

        [fsIgnore]
        public T Config { get; set; }

        protected Progress(int id)
        {
            ConfigId = id;
        }

        protected Progress() : this(-1)
        {
        }
    }
}
