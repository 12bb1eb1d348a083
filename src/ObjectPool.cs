/*
 * Holds the game's object pools in one serializable container. InitObjectPool must run first: it
 * builds each ReusePool from two size arguments and, for eyes, merge indications and door popups,
 * from a factory that clones a template object. Each Acquire method takes an object from its pool
 * and prepares it by switching it active or by overwriting its jelly data or render settings. The
 * matching Release method switches it off where needed and returns it to the same pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool
{
    ReusePool<Section> sectionPool;

    ReusePool<JellyEye> eyePool;

    public ReusePool<DoorPopup> doorPopupPool;

    ReusePool<ParticleEffect> mergeIndicationPool;

    ReusePool<JellyController> jellyControllerPool;

    ReusePool<JellyMatrixMesh.NodeRenderBatch> nodeRenderBatchPool;

    /// <summary>
    /// Template cloned by the eye pool's factory, so it must be assigned before that factory runs.
    /// </summary>
    public JellyEye JellyEye;

    public DoorPopup DoorPopup;

    /// <summary>
    /// Parent transform for every eye the factory creates.
    /// </summary>
    public Transform JellyEyesTransform;

    [HideInInspector]
    public ReusePool<JellyCombineInstance<JellyMeshHolder>> MeshHolderInstancePool;

    [HideInInspector]
    public ReusePool<JellyCombineInstance<Mesh>> MeshInstancePool;

    [HideInInspector]
    public ReusePool<JellyBlendMesh> BlendMeshPool;

    public void InitObjectPool()
    {
        // These three pools get no factory and are public, so callers outside this class acquire
        // from them directly.
        MeshHolderInstancePool = new ReusePool<JellyCombineInstance<JellyMeshHolder>>(128, 1024);
        MeshInstancePool = new ReusePool<JellyCombineInstance<Mesh>>(64, 128);
        BlendMeshPool = new ReusePool<JellyBlendMesh>(32, 128);

        sectionPool = new ReusePool<Section>(9, 20);
        eyePool = new ReusePool<JellyEye>(8, 50, () =>
        {
            var eye = GameObject.Instantiate(this.JellyEye);
            // New eyes sit under JellyEyesTransform with identity local rotation and stay inactive
            // until AcquireJellyEye switches them on.
            eye.transform.parent = JellyEyesTransform;
            eye.transform.localRotation = Quaternion.identity;
            eye.Active = false;

            return eye;
        });

        mergeIndicationPool = new ReusePool<ParticleEffect>(2, 11, () =>
        {
            var mergeIndication = GameObject.Instantiate(Jellies.Particles.MergeIndicationJellies);
            // Start is called on the clone right away, before it is parented under the Jellies
            // instance and switched off.
            mergeIndication.Start();
            mergeIndication.transform.parent = Jellies.Instance.transform;
            mergeIndication.Active = false;

            return mergeIndication;
        });

        doorPopupPool = new ReusePool<DoorPopup>(3, 12, () =>
            Root.Instantiate(this.DoorPopup, Vector3.zero, this.DoorPopup.transform.rotation)
        );

        jellyControllerPool = new ReusePool<JellyController>(100, 3000);
        nodeRenderBatchPool = new ReusePool<JellyMatrixMesh.NodeRenderBatch>(100, 4096);
    }


    public ParticleEffect AcquireMergeIndication()
    {
        var mergeIndication = mergeIndicationPool.AcquireReusable();
        mergeIndication.Active = true;

        return mergeIndication;
    }

    public void ReleaseMergeIndication(ParticleEffect mergeIndication)
    {
        mergeIndication.Active = false;
        mergeIndicationPool.ReleaseReusable(mergeIndication);
    }

    public JellyEye AcquireJellyEye()
    {
        var eye = eyePool.AcquireReusable();
        eye.Active = true;
        return eye;
    }

    public void ReleaseJellyEye(JellyEye eye)
    {
        eye.Active = false;
        eyePool.ReleaseReusable(eye);
    }

    public Section AcquireSection()
    {
        return sectionPool.AcquireReusable();
    }

    public void ReleaseSection(Section section)
    {
        sectionPool.ReleaseReusable(section);
    }

    public JellyController AcquireJellyController(long jellyData, Vector2 position)
    {
        var jellyController = jellyControllerPool.AcquireReusable();
        // SetData overwrites whatever a reused controller held with the new jelly data and
        // position.
        jellyController.SetData(jellyData, position);
        return jellyController;
    }

    public void ReleaseJellyController(JellyController jellyController)
    {
        jellyControllerPool.ReleaseReusable(jellyController);
    }

    public void ReleaseJellyControllers(IEnumerable<JellyController> jellyControllers)
    {
        // The sequence is enumerated once, and each controller goes back to the pool in order.
        foreach (var jellyController in jellyControllers)
        {
            ReleaseJellyController(jellyController);
        }
    }

    public JellyMatrixMesh.NodeRenderBatch AcquireNodeRenderBatch(JellyRenderType renderType, JellyRenderFlags renderFlags)
    {
        var nodeRenderBatch = nodeRenderBatchPool.AcquireReusable();

        // Both values are set on every acquire because a reused batch keeps the settings from its
        // earlier use.
        nodeRenderBatch.RenderType = renderType;
        nodeRenderBatch.RenderFlags = renderFlags;

        return nodeRenderBatch;
    }

    public void ReleaseNodeRenderBatch(JellyMatrixMesh.NodeRenderBatch nodeRenderBatch)
    {
        nodeRenderBatchPool.ReleaseReusable(nodeRenderBatch);
    }

    public void ReleaseNodeRenderBatches(IEnumerable<JellyMatrixMesh.NodeRenderBatch> nodeRenderBatches)
    {
        foreach (var nodeRenderBatch in nodeRenderBatches)
        {
            ReleaseNodeRenderBatch(nodeRenderBatch);
        }
    }
}
