/*
 * Checks a pool of one: Get activates and places an instance, an empty pool hands out a new copy,
 * and Release deactivates an instance so the next Get returns it.
 */
using UnityEngine;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class ObjectPoolManagerTests
    {
        [Fact]
        public void GetHandsBackAReleasedInstance()
        {
            EngineHost.Reset();
            GameObject prefab = EngineHost.RegisterPrefab("test/effect");
            ObjectPoolManager.Inst.InitPool(prefab, 1);

            GameObject first = ObjectPoolManager.Inst.Get(prefab, new Vector3(1f, 2f, 0f));
            Assert.True(first.activeSelf);
            Assert.Equal(new Vector3(1f, 2f, 0f), first.transform.position);
            // The pool is empty now, so the next one is a new copy.
            GameObject second = ObjectPoolManager.Inst.Get(prefab, Vector3.zero);
            Assert.NotSame(first, second);

            ObjectPoolManager.Inst.Release(first.transform);
            Assert.False(first.activeSelf);
            // Release takes the Transform, not the GameObject; getting the same object back shows
            // it was returned to the pool and not destroyed.
            Assert.Same(first, ObjectPoolManager.Inst.Get(prefab, Vector3.zero));
        }
    }
}
