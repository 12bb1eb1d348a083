/*
 * Chooses a material variant for each jelly mesh and submits it with Unity's Graphics.DrawMesh.
 * Opaque kinds are drawn at once, while alpha kinds go into a per-frame tree ordered by a sort
 * key. Setup fills the pooled tree nodes and may swap in low-end materials. RenderJellyMesh and
 * RenderJellyTopgrowthMesh are called during the frame. LateTick then flushes the tree, publishes
 * the frame's call count and resets both for the next frame.
 */
using System;
using UnityEngine;

    [Serializable]
    public class JelliesRenderer : SubComponent
    {
        [Serializable]
        public class JellyMaterial
        {
            public Material Base;
            public Material NoEdge;
            public Material Gui;
            public Material Stencil;
            public Material LowEnd;
            public Material LowEnd_Stencil;
            public Material LowEnd_NoEdge;

            /// <summary>
            /// With no flag set the result is Base. Otherwise noEdge wins over gui, and gui wins
            /// over stencil. Stencil alone gives Stencil, or Base when no Stencil is assigned.
            /// Example: stencil and noEdge both true gives NoEdge.
            /// </summary>
            public Material GetMaterial(bool stencil, bool noEdge, bool gui)
            {
                return stencil || noEdge || gui ? (noEdge ? NoEdge : (gui ? Gui : (Stencil != null ? Stencil : Base))) : Base;
            }

            /// <summary>
            /// Overwrites the fields in place, so the normal variants are gone after the call. Each
            /// swap happens only when its low-end variant is assigned, and Gui is left as it is.
            /// </summary>
            public void SetToLowEnd()
            {
                if (LowEnd != null) Base = LowEnd;
                if (LowEnd_Stencil != null) Stencil = LowEnd_Stencil;
                if (LowEnd_NoEdge != null) NoEdge = LowEnd_NoEdge;
            }
        }
        public JellyMaterial JelliesMaterial;
        public JellyMaterial JelliesAlphaMaterial;
        public JellyMaterial JelliesMultiMaterial;
        public JellyMaterial JelliesWaterMaterial;
        public JellyMaterial JelliesSpaceMaterial;
        public JellyMaterial JelliesMagicMaterial;
        public JellyMaterial JelliesGlossyMaterial;
        public JellyMaterial JelliesMagicAlphaMaterial;
        public JellyMaterial JelliesConveyorULMaterial;
        public JellyMaterial JelliesConveyorDRMaterial;
        public JellyMaterial JelliesSuperBounceMaterial;
        public JellyMaterial JelliesDanceMaterial;
        public Material JelliesTopgrowthMaterial;

        /// <summary>
        /// Counts RenderJellyMesh calls since the last LateTick, which copies it into
        /// JellyDrawCallPerFrame and clears it, so the public field shows the last completed frame.
        /// </summary>
        private int _jellyDrawCallPerFrame;
        public int JellyDrawCallPerFrame;

        /// <summary>
        /// Write-only switch: true swaps every kind to its low-end variants, while false leaves the
        /// materials as they are.
        /// </summary>
        public bool LowEndMode { set
            {
                if (value)
                {
                    JelliesMaterial.SetToLowEnd();
                    JelliesAlphaMaterial.SetToLowEnd();
                    JelliesMultiMaterial.SetToLowEnd();
                    JelliesWaterMaterial.SetToLowEnd();
                    JelliesSpaceMaterial.SetToLowEnd();
                    JelliesMagicMaterial.SetToLowEnd();
                    JelliesGlossyMaterial.SetToLowEnd();
                    JelliesMagicAlphaMaterial.SetToLowEnd();
                    JelliesConveyorULMaterial.SetToLowEnd();
                    JelliesConveyorDRMaterial.SetToLowEnd();
                    JelliesSuperBounceMaterial.SetToLowEnd();
                    JelliesDanceMaterial.SetToLowEnd();
                }
            }
        }

        public override void Setup()
        {
            alphaTreeRoot = null;
            // Fills the pool up front so AddAlphaRenderCall reuses these nodes every frame instead
            // of allocating.
            for (int i = 0; i < renderCallPool.Length; i++)
            {
                renderCallPool[i] = new JellyRenderCall();
            }

            LowEndMode = Jellies.DevicePerformance.IsAtMostSemiLowEnd();

            // Runs after the low-end switch, so the dance Gui material is cloned from whichever
            // Base is in place at that point. It is a separate instance from Base.
            JelliesDanceMaterial.Gui = UnityEngine.Object.Instantiate(JelliesDanceMaterial.Base);
        }

        public void RenderJellyTopgrowthMesh(Mesh mesh, Vector2 positions, float z, int layer = 0)
        {
            RenderJellyTopgrowthMesh(mesh, positions, z, Vector3.one, layer);
        }
        public void RenderJellyTopgrowthMesh(Mesh mesh, Vector2 positions, float z, Vector3 scale, int layer = 0)
        {
            Vector3 v3Pos = positions;
            // positions has no z, so the mesh sits at z minus 0.05; for z = 1 it is drawn at depth
            // 0.95.
            v3Pos.z += z - 0.05f;
            // Flattens the mesh to 1% of its depth whatever scale is passed in.
            scale.z = 0.01f;
            Graphics.DrawMesh(mesh, Matrix4x4.TRS(v3Pos, Quaternion.identity, scale), JelliesTopgrowthMaterial, layer);
        }

        private int renderCallPoolI;
        private JellyRenderCall[] renderCallPool = new JellyRenderCall[512];
        /// <summary>
        /// Binary tree node keyed by Sort. Nodes come from renderCallPool and are relinked each
        /// frame.
        /// </summary>
        public class JellyRenderCall
        {
            public JellyRenderCall less;
            public JellyRenderCall more;

            public int Sort;

            Mesh mesh;
            Vector3 pos;
            Vector3 scale;
            int layer;
            Material material;

            public void PrepareForReuse()
            {
                less = null;
                more = null;
                Sort = 0;
            }

            /// <summary>
            /// Clears both links so a node reused from the pool carries no children from the
            /// previous frame.
            /// </summary>
            public void Init(Mesh mesh, Material material, Vector3 pos, Vector3 scale, int layer, int sort)
            {
                this.material = material;
                this.mesh = mesh;
                this.pos = pos;
                this.scale = scale;
                this.layer = layer;
                this.Sort = sort;
                less = null;
                more = null;
            }

            /// <summary>
            /// Walks down recursively to a free slot. Equal Sort values go to more, so ties keep
            /// the order they were added. Example: adding 5, 3, then 5 again puts 3 under less and
            /// the second 5 under more.
            /// </summary>
            public void Add(JellyRenderCall call)
            {
                if (call.Sort < this.Sort)
                {
                    if (less != null)
                        less.Add(call);
                    else
                        less = call;
                }
                else
                {
                    if (more != null)
                        more.Add(call);
                    else
                        more = call;
                }
            }

            /// <summary>
            /// In-order traversal submits lower Sort values first, so the example above submits 3,
            /// then the first 5, then the second 5.
            /// </summary>
            public void Call()
            {
                if (less != null)
                    less.Call();

                Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), material, layer);

                if (more != null)
                    more.Call();
            }
        }

        public void RenderJellyMesh(JellyRenderType renderType, Mesh mesh, Vector3 pos, int layer = 0, bool stencil = false, bool noEdge = false)
        {
            // Passes sort 0, so alpha meshes drawn through this overload all tie and keep their
            // call order.
            RenderJellyMesh(renderType, mesh, pos, Vector3.one, layer, 0, stencil, noEdge);
        }

        public void RenderJellyMesh(JellyRenderType renderType, Mesh mesh, Vector3 pos, Vector3 scale, int layer = 0, int sort = 0, bool stencil = false, bool noEdge = false)
        {
            // gui is always false here, so GetMaterial can only return Base, Stencil or NoEdge.
            bool gui = false;

            // Opaque kinds are submitted at once. GLOSSY, ALPHA, WATER, MAGIC_ALPHA and
            // SUPER_BOUNCE are queued in the alpha tree and only submitted when RenderAlphaTree
            // runs.
            switch (renderType)
            {
                case JellyRenderType.NORMAL:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.MULTI:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesMultiMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.MAGIC:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesMagicMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.SPACE:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesSpaceMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.GLOSSY:
                    AddAlphaRenderCall(JelliesGlossyMaterial.GetMaterial(stencil, noEdge, gui), mesh, pos, scale, layer, sort);
                    break;
                case JellyRenderType.ALPHA:
                    AddAlphaRenderCall(JelliesAlphaMaterial.GetMaterial(stencil, noEdge, gui), mesh, pos, scale, layer, sort);
                    break;
                case JellyRenderType.WATER:
                    AddAlphaRenderCall(JelliesWaterMaterial.GetMaterial(stencil, noEdge, gui), mesh, pos, scale, layer, sort);
                    break;
                case JellyRenderType.MAGIC_ALPHA:
                    AddAlphaRenderCall(JelliesMagicAlphaMaterial.GetMaterial(stencil, noEdge, gui), mesh, pos, scale, layer, sort);
                    break;
                case JellyRenderType.CONVEYOR_UL:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesConveyorULMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.CONVEYOR_DR:
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, scale), JelliesConveyorDRMaterial.GetMaterial(stencil, noEdge, gui), layer);
                    break;
                case JellyRenderType.SUPER_BOUNCE:
                    AddAlphaRenderCall(JelliesSuperBounceMaterial.GetMaterial(stencil, noEdge, gui), mesh, pos, scale, layer, sort);
                    break;
                case JellyRenderType.DANCE:
                    Material m = JelliesDanceMaterial.GetMaterial(stencil, noEdge, gui);
                    Matrix4x4 trs = Matrix4x4.TRS(pos, Quaternion.identity, scale);
                    Graphics.DrawMesh(
                        mesh, 
                        trs, 
                        m, 
                        layer
                        );
                    break;
            }

            // Counts every call, including queued alpha meshes and render types with no case
            // above.
            _jellyDrawCallPerFrame++;
        }

        private JellyRenderCall alphaTreeRoot;
        private void AddAlphaRenderCall(Material material, Mesh mesh, Vector3 pos, Vector3 scale, int layer, int sort)
        {
            // Takes the next pooled node; the index only goes back to 0 in RenderAlphaTree.
            var renderCall = renderCallPool[++renderCallPoolI];
            renderCall.Init(mesh, material, pos, scale, layer, sort);
            // The first alpha mesh of the frame becomes the root, and every later one is placed
            // beneath it by Sort.
            if (alphaTreeRoot == null)
            {
                alphaTreeRoot = renderCall;
            }
            else
            {
                alphaTreeRoot.Add(renderCall);
            }
        }

        public void RenderAlphaTree()
        {
            if (alphaTreeRoot != null)
            {
                alphaTreeRoot.Call();
            }

            // Dropping the root and resetting the index lets the same nodes be reused next frame;
            // Init clears their old links.
            alphaTreeRoot = null;
            renderCallPoolI = 0;
        }

        public override void LateTick()
        {
            // Flushes the alpha meshes queued since the last LateTick before the counter is
            // published.
            RenderAlphaTree();
            JellyDrawCallPerFrame = _jellyDrawCallPerFrame;
            _jellyDrawCallPerFrame = 0;
        }
    }
