using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TasksPublic
{
    public static class TaskExt
    {
        /// <summary>
        /// For `yield return tasks.WaitForAll()`: ends once every task of the list has finished.
        /// </summary>
        public static IEnumerator WaitForAll(this List<Task> tasks)
        {
            while (tasks.Any(a => a.Running))
            {
                yield return null;
            }
        }
    }
}
