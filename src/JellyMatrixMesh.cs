/*
 * Renders a section of a JellyMatrix by splitting it into an 8 by 8 grid of Nodes, each owning one
 * Tile per cell. While a node is steady it draws combined meshes: per-cell pooled meshes merged
 * into one Mesh per render type and flags pair, or a single quad when every cell is a jelly with
 * connection index 255, plus a merged mesh of top growths. When cells inside an update rectangle
 * change, or an animation flag was set, the node draws each Tile on its own while it blends to the
 * new state. It then rebuilds its combined meshes and releases the per-tile meshes on its next
 * steady Render. InitMatrix must run before UpdateMesh or Render, and SetAnimationFlag must come
 * before the UpdateMesh that should play the animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class JellyMatrixMesh {

    /// <summary>
    /// A rectangular block of cells with origin position and extent size in section-local cell
    /// coordinates; tiles is indexed row-major as y * size.X + x, and the block switches between
    /// combined-mesh drawing and per-tile blending through IsBlending.
    /// </summary>
    public class Node {
        public Vector2i position;
        public Vector2i size;

        /// <summary>
        /// WorldBounds is LocalBounds shifted by the section's world origin; it is set in Init and
        /// used for frustum tests and per-tile render positions, while LocalBounds stays
        /// section-local and is tested against update rectangles.
        /// </summary>
        public Rect WorldBounds;
        public Rect LocalBounds;

        public readonly Tile[] tiles;

        /// <summary>
        /// IsBlending selects per-tile rendering in JellyMatrixMesh.Render; DirtyTiles marks that a
        /// blend finished while the tiles still hold pooled meshes that CleanTiles must release.
        /// </summary>
        public bool IsBlending;
        public bool DirtyTiles;

        /// <summary>
        /// True when at least one batch combined something or the full quad is in use; only then
        /// does the node draw while steady.
        /// </summary>
        public bool GotCombinedMeshes;

        private bool useStencil;

        /// <summary>
        /// Set by SetAnimationFlag so the next ValidateMeshState reports a change even when the
        /// matrix cells are unchanged; StartBlend clears it.
        /// </summary>
        private bool invalid;

        /// <summary>
        /// Top growth instances collected in UpdateCombineMesh; its Count is also what
        /// RenderCombinedMeshes checks before drawing TopgrowthCombinedMesh, so a mesh left from an
        /// earlier build is not drawn once the list is empty.
        /// </summary>
        private JellyCombineInstanceList<Mesh> topgrowthMeshList;
        public Mesh TopgrowthCombinedMesh;

        /// <summary>
        /// One batch per render type and flags pair, keyed by the value built in GetRenderBatch;
        /// batches persist across rebuilds and are only emptied, until Reset returns them to the
        /// pool.
        /// </summary>
        private Dictionary<long, NodeRenderBatch> batches;

        /// <summary>
        /// When fullQuad is set, the node draws fullQuadMesh once instead of its batches, colored
        /// and typed by the compound type of the node's first cell.
        /// </summary>
        private bool fullQuad = false;
        private Mesh fullQuadMesh;
        private CompoundType fullQuadCompoundType;
        private JellyRenderType fullQuadRenderType;

        /// <summary>
        /// Builds the tiles once, size.X * size.Y of them; a size of 8 by 8 yields 64 tiles.
        /// TopgrowthCombinedMesh is marked dynamic because it is rebuilt whenever the node's cells
        /// change.
        /// </summary>
        public Node(Vector2i position, Vector2i size, bool useStencil = true) {
            this.size = size;
            this.position = position;

            this.useStencil = useStencil;

            fullQuadMesh = Jellies.Meshes.JellyMeshLib.GetFullQuadMesh();

            batches = new Dictionary<long, NodeRenderBatch>();

            topgrowthMeshList = new JellyCombineInstanceList<Mesh>();

            LocalBounds = new Rect(new Vector2(position.X, position.Y), new Vector2(size.X, size.Y));

            TopgrowthCombinedMesh = new Mesh();
            TopgrowthCombinedMesh.MarkDynamic();

            GotCombinedMeshes = false;

            IsBlending = false;

            tiles = new Tile[(size.X * size.Y)];
            for (int i = 0; i < tiles.Length; i ++) {
                tiles[i] = new Tile();
            }
        }

        /// <summary>
        /// Places WorldBounds at worldPosition plus the node offset and resets every tile to empty
        /// (-1) and the full-quad state; InitMatrix follows it with UpdateCombineMesh.
        /// </summary>
        public void Init(Vector3 worldPosition) {
            WorldBounds = new Rect(
                    new Vector2(worldPosition.x + position.X, worldPosition.y + position.Y),
                    new Vector2(size.X, size.Y)
                );

            GotCombinedMeshes = false;

            fullQuad = false;

            for (int i = 0; i < tiles.Length; i ++) {
                tiles[i].Reset();
            }
        }

        /// <summary>
        /// Pops a pooled mesh holder for the jelly's connection index and writes vertex colors for
        /// its compound type; a compound with more than one filled part also gets uv2 from the
        /// filled count and the MULTI render type, any other uses its first render type. pos is the
        /// cell's section-local position, later used as the combine translation.
        /// </summary>
        public static void PopulateJellyCombineInstance(JellyCombineInstance<JellyMeshHolder> instance, long jelly, Vector2 position) {
            int connectionIndex = Jelly.ConnectionFromInt64(jelly);
            var compoundType = Jelly.CompoundTypeFromInt64(jelly);

            int filledCount = compoundType.FilledCount;

            instance.Mesh = Jellies.Meshes.JellyMeshLib.GetMeshPoolByConnectionIndex(connectionIndex).Pop();
            instance.Mesh.Mesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType, instance.Mesh.Mesh.vertexCount).buffer;

            if (filledCount > 1) {
                instance.Mesh.Mesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filledCount, instance.Mesh.Mesh.vertexCount);
                instance.Mesh.CurrentRenderType = JellyRenderType.MULTI;
            } else {
               instance.Mesh.CurrentRenderType = Jelly.GetFirstRenderType(compoundType);
            }
            instance.pos = position;
        }

        /// <summary>
        /// Connection index 255 marks a cell drawn without edge geometry; ValidateFullQuad requires
        /// the same value of every cell.
        /// </summary>
        private JellyRenderFlags GetRenderFlagsForJelly(long jelly) {
            if (Jelly.ConnectionFromInt64(jelly) == 255) {
                return JellyRenderFlags.NO_EDGE;
            } else {
                return JellyRenderFlags.NONE;
            }
        }

        /// <summary>
        /// Rebuilds all combined geometry from the current matrix and records each cell's
        /// connection index and compound type in its tile, which ValidateMeshState later compares
        /// against. The top growth list and batches are emptied first so entries from the previous
        /// build never carry over.
        /// </summary>
        public void UpdateCombineMesh(JellyMatrix matrix) {
            topgrowthMeshList.Reset();
            foreach (var batch in batches.Values) {
                batch.Reset();
            }

            // In the full-quad case the batches stay empty and no top growth instances are
            // collected, so only the quad is drawn.
            fullQuad = ValidateFullQuad(matrix);

            if (fullQuad) {
                // The node's first cell; every cell is filled here because ValidateFullQuad just
                // returned true.
                fullQuadCompoundType = Jelly.CompoundTypeFromInt64(matrix[position.X, position.Y]);
                fullQuadRenderType = fullQuadCompoundType.GetRenderType();
                fullQuadMesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(fullQuadCompoundType, fullQuadMesh.vertexCount).buffer;
                fullQuadMesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(fullQuadCompoundType.FilledCount, fullQuadMesh.vertexCount);

                GotCombinedMeshes = true;

                // Tiles are still updated cell by cell so ValidateMeshState and later blends start
                // from the current state, even though nothing per cell is rendered.
                for (int y = 0; y < this.size.Y; y ++) {
                    int _y = this.position.Y + y;
                    for (int x = 0; x < this.size.X; x ++) {
                        int _x = this.position.X + x;

                        // Row-major tile index; with size.X of 8, local cell (3, 2) is tile 2 * 8
                        // + 3 = 19.
                        int tileIndex = y * this.size.X + x;

                        var tile = tiles[tileIndex];

                        int i = matrix.XYToI(_x, _y);
                        if (!matrix.IsEmpty(i)) {
                            long jelly = matrix[i];
                            // Baked also sets the tile's resting top growth, which StartBlendTo
                            // uses to decide whether a top growth appears, changes or disappears.
                            tile.SetIndex(Jelly.ConnectionFromInt64(jelly), Jelly.CompoundTypeFromInt64(jelly));
                            tile.Baked();
                        } else {
                            // -1 marks an empty tile; ValidateMeshState and Tile.StartBlendTo test
                            // for it.
                            tiles[tileIndex].SetIndex(-1, (CompoundType)(-1));
                        }

                    }
                }

            } else {

            for (int y = 0; y < this.size.Y; y ++) {
                int _y = this.position.Y + y;
                for (int x = 0; x < this.size.X; x ++) {
                    int _x = this.position.X + x;

                    int tileIndex = y * this.size.X + x;

                    var tile = tiles[tileIndex];

                    int i = matrix.XYToI(_x, _y);
                    if (!matrix.IsEmpty(i)) {
                        long jelly = matrix[i];
                        int connectionIndex = Jelly.ConnectionFromInt64(jelly);
                        var compoundType = Jelly.CompoundTypeFromInt64(jelly);

                        tile.SetIndex(connectionIndex, compoundType);
                        tile.Baked();

                        // Cells with equal render type and flags share a batch, so each batch is
                        // merged into one mesh.
                        var renderType = compoundType.GetRenderType();
                        var renderFlags = GetRenderFlagsForJelly(jelly);

                        var batch = GetRenderBatch(renderType, renderFlags);

                        var instance = batch.AddNew();

                        // Positions include the node offset, so every batch of every node is drawn
                        // relative to the same section origin.
                        var pos = new Vector2(_x, _y);

                        PopulateJellyCombineInstance(instance, jelly, pos);

                        // Top growth instances come from MeshInstancePool and are handed back to
                        // it by CombineListToTopgrowthMesh.
                        var topgrowth = Jelly.GetValidTopGrowth(connectionIndex, compoundType);
                        if (topgrowth != null) {
                            var topgrowthInstance = topgrowthMeshList.AddFrom(Jellies.ObjectPool.MeshInstancePool);
                            topgrowthInstance.Mesh = topgrowth.mesh;
                            topgrowthInstance.pos = pos;
                        }
                    } else {
                        tiles[tileIndex].SetIndex(-1, (CompoundType)(-1));
                    }
                }
            }

            // Combine returns false for batches that received no cells, so GotCombinedMeshes ends
            // true only if at least one cell was added.
            GotCombinedMeshes = false;
            foreach (var batch in batches.Values) {
                if (batch.Combine()) {
                    GotCombinedMeshes = true;
                }
            }

            // With no top growths the combined mesh is left as it is; RenderCombinedMeshes then
            // skips it through the list's Count.
            if (topgrowthMeshList.Count > 0) {
                CombineListToTopgrowthMesh(topgrowthMeshList, TopgrowthCombinedMesh);
            }

            }
        }

        /// <summary>
        /// Builds a key with the flags in the upper 32 bits and the render type in the lower ones,
        /// then returns the existing batch or acquires one from the pool for that pair and stores
        /// it.
        /// </summary>
        private NodeRenderBatch GetRenderBatch(JellyRenderType renderType, JellyRenderFlags renderFlags) {
            long renderBatchHash = ((long)((short)renderFlags) << 32) + (int)renderType;
            NodeRenderBatch batch;
            if (batches.TryGetValue(renderBatchHash, out batch)) {
                return batch;
            } else {
                batch = Jellies.ObjectPool.AcquireNodeRenderBatch(renderType, renderFlags);
                batches[renderBatchHash] = batch;
                return batch;
            }
        }

        /// <summary>
        /// Merges each top growth mesh into one mesh, translating it to its cell plus (0.5, 1), the
        /// top center of the cell, the same anchor Tile.RenderTopgrowth uses. Each list node goes
        /// back to MeshInstancePool as it is read, so Next is taken first.
        /// </summary>
        public static void CombineListToTopgrowthMesh(JellyCombineInstanceList<Mesh> list, Mesh mesh) {
            var combineInstanceArray = new CombineInstance[list.Count];

            int i = 0;
            var node = list.First;
            while (node != null) {
                var next = node.Next;
                combineInstanceArray[i] = new CombineInstance();
                combineInstanceArray[i].mesh = node.Mesh;
                // _tempTrans is shared; only its translation changes per entry, and since
                // Matrix4x4 is a struct the assignment below stores a copy.
                _tempTrans.m03 = node.pos.x + 0.5f;
                _tempTrans.m13 = node.pos.y + 1f;
                combineInstanceArray[i].transform = _tempTrans;

                Jellies.ObjectPool.MeshInstancePool.ReleaseReusable(node);

                node = next;
                i++;
            }

            mesh.CombineMeshes(combineInstanceArray);
        }

        /// <summary>
        /// Same merge as NodeRenderBatch's private CombineListToMesh but for a given list and
        /// target mesh: each entry is placed at its cell position, its list node goes back to
        /// MeshHolderInstancePool and its pooled mesh holder is returned after its Mesh was
        /// captured.
        /// </summary>
        public static void CombineListToMesh(JellyCombineInstanceList<JellyMeshHolder> list, Mesh mesh) {
            var combineInstanceArray = new CombineInstance[list.Count];

            int i = 0;
            var node = list.First;
            while (node != null) {
                var next = node.Next;
                combineInstanceArray[i] = new CombineInstance();
                combineInstanceArray[i].mesh = node.Mesh.Mesh;
                _tempTrans.m03 = node.pos.x;
                _tempTrans.m13 = node.pos.y;
                combineInstanceArray[i].transform = _tempTrans;

                Jellies.ObjectPool.MeshHolderInstancePool.ReleaseReusable(node);
                node.Mesh.Return();

                node = next;
                i++;
            }

            mesh.CombineMeshes(combineInstanceArray);
        }

        /// <summary>
        /// True only when every cell in the node is filled and has connection index 255; the first
        /// empty cell or other index ends the scan with false.
        /// </summary>
        public bool ValidateFullQuad(JellyMatrix matrix) {
            for (int y = 0; y < this.size.Y; y ++) {
                int _y = this.position.Y + y;
                for (int x = 0; x < this.size.X; x ++) {
                    int _x = this.position.X + x;

                    int i = matrix.XYToI(_x, _y);
                    if (matrix.IsEmpty(i)) {
                        return false;
                    } else {
                        long jelly = matrix[i];
                        int connectionIndex = Jelly.ConnectionFromInt64(jelly);
                        if (connectionIndex != 255) {
                            return false;
                        }
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the node needs a blend: a flag was set since the last blend, or a
        /// tile's recorded connection index or compound type no longer matches the matrix, with
        /// empty cells expected to hold -1. An unchanged node returns false after checking every
        /// cell.
        /// </summary>
        public bool ValidateMeshState(JellyMatrix matrix) {

            if (invalid) { return true; }

            for (int x = 0; x < this.size.X; x ++) {
                int _x = this.position.X + x;
                for (int y = 0; y < this.size.Y; y ++) {
                    int _y = this.position.Y + y;

                    int tileIndex = (y * this.size.X + x);

                    if (!matrix.IsEmpty(_x, _y)) {
                        if (tiles[tileIndex].connectionIndex != Jelly.ConnectionFromInt64(matrix[_x, _y]) ||
                            tiles[tileIndex].compoundType != Jelly.CompoundTypeFromInt64(matrix[_x, _y])) {
                            return true;
                        } 
                    } else {
                        if (tiles[tileIndex].connectionIndex != -1) {
                            return true;
                        }
                    } 
                }    
            }

            return false;
        }

        /// <summary>
        /// Switches the node to per-tile drawing and hands each tile its new cell state plus its
        /// world position for particles; animation flags set on tiles beforehand are consumed here.
        /// </summary>
        public void StartBlend(JellyMatrix matrix) {

            invalid = false;

            IsBlending = true;

            for (int x = 0; x < this.size.X; x ++) {
                int _x = this.position.X + x;
                for (int y = 0; y < this.size.Y; y ++) {
                    int _y = this.position.Y + y;

                    int tileIndex = (y * this.size.X + x);

                    // Empty cells are passed with the separate IsEmpty argument, which selects the
                    // branch taken in StartBlendTo.
                    long txid = matrix[_x, _y];
                    tiles[tileIndex].StartBlendTo(
                        Jelly.ConnectionFromInt64(txid),
                        Jelly.CompoundTypeFromInt64(txid),
                        matrix.IsEmpty(_x, _y),
                        this.WorldBounds.position + new Vector2(x, y));
                }
            }

        }

        /// <summary>
        /// Draws every tile and counts those whose Render reports both mesh and top growth
        /// animation finished. Once all tiles are done in the same frame, the node rebuilds its
        /// combined meshes and leaves blending; the tiles still hold their own meshes, so
        /// DirtyTiles asks the next steady Render to call CleanTiles.
        /// </summary>
        public void RenderAndUpdateBlend(JellyMatrix matrix) {

            int doneCount = 0;

            for (int x = 0; x < this.size.X; x ++) {
                for (int y = 0; y < this.size.Y; y ++) {
                    int tileIndex = y * this.size.X + x;

                    Vector2 position = this.WorldBounds.position + new Vector2(x, y);

                    if (tiles[tileIndex].Render(position, useStencil)) {
                        doneCount++;
                    }
                }
            }

            if (doneCount == tiles.Length) {
                DirtyTiles = true;

                IsBlending = false;
                UpdateCombineMesh(matrix);
            }
        }

        /// <summary>
        /// Returns each tile's mesh holder and blend mesh to their pools; tile connection and
        /// compound state stay, so ValidateMeshState still compares against them.
        /// </summary>
        public void CleanTiles() {
            foreach (var tile in tiles) {
                tile.ReleaseMeshHolder();
                tile.StopBlend();
            }
            DirtyTiles = false;
        }

        /// <summary>
        /// position is relative to the node. Setting invalid makes the next ValidateMeshState true,
        /// so the flag is played even when the cell value did not change.
        /// </summary>
        public void SetAnimationFlag(Vector2i position, JellyAnimationFlag animationFlag, int existingConnections = 0) {
            int tileIndex = position.Y * size.X + position.X;
            tiles[tileIndex].CurrentAnimationFlag = animationFlag;
            tiles[tileIndex].existingConnectionIndex = existingConnections;

            invalid = true;
        }

        /// <summary>
        /// position is the section's world origin. Batch meshes already contain section-local cell
        /// positions and are drawn at position itself, while the full quad is offset by the node's
        /// local origin. Top growths are drawn only if RenderTopgrowth is set and the last rebuild
        /// collected any.
        /// </summary>
        public void RenderCombinedMeshes(Vector2 position, float z, Vector3 scale, bool RenderTopgrowth = true, int layer = 0) {
            if (fullQuad) {
                Vector2 pos = position + this.LocalBounds.position;
                Vector3 renderPos = (Vector3)pos;
                renderPos.z = z;
                Jellies.JelliesRenderer.RenderJellyMesh(fullQuadRenderType, fullQuadMesh, renderPos, scale, layer, 0, useStencil, true);
            } else {
                foreach (var batch in batches.Values) {
                    batch.Render(position, z, scale, layer, useStencil);
                }
            }
            if(RenderTopgrowth && topgrowthMeshList.Count > 0) {
                Jellies.JelliesRenderer.RenderJellyTopgrowthMesh(TopgrowthCombinedMesh, position, z, scale, layer);
            }
        }

        /// <summary>
        /// Resets all tiles, returns all batches to the pool and empties the top growth list;
        /// InitMatrix runs Init and UpdateCombineMesh to refill the node.
        /// </summary>
        public void Reset() {
            for (int i = 0; i < tiles.Length; i ++) {
                tiles[i].Reset();
            }

            Jellies.ObjectPool.ReleaseNodeRenderBatches(batches.Values);
            batches.Clear();

            topgrowthMeshList.Reset();

            foreach (var batch in batches.Values) {
                batch.Reset();
            }
        }
    }

    /// <summary>
    /// Holds the cells of one render type and flags pair for a node and merges them into
    /// CombinedMesh; instances are added by AddNew between a Reset and a Combine.
    /// </summary>
    public class NodeRenderBatch : IReusable {
        public JellyCombineInstanceList<JellyMeshHolder> MeshList;

        public Mesh CombinedMesh;
        public JellyRenderType RenderType;
        public JellyRenderFlags RenderFlags;

        public NodeRenderBatch() {
            MeshList = new JellyCombineInstanceList<JellyMeshHolder>();

            CombinedMesh = new Mesh();
            CombinedMesh.MarkDynamic();
        }

        public void PrepareForReuse() {
            MeshList.Reset();
        }

        public void Reset() {
            MeshList.Reset();
        }

        public JellyCombineInstance<JellyMeshHolder> AddNew() {
            return MeshList.AddFrom(Jellies.ObjectPool.MeshHolderInstancePool);
        }

        /// <summary>
        /// Returns false without touching CombinedMesh when no cells were added; Render also skips
        /// an empty list, so an earlier CombinedMesh is not drawn.
        /// </summary>
        public bool Combine() {
            if (MeshList.Count > 0) {
                CombineListToMesh();

                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Merges every entry at its section-local cell position into CombinedMesh; each list node
        /// goes back to MeshHolderInstancePool and its pooled mesh holder is returned, so per-cell
        /// meshes are held only until the combine.
        /// </summary>
        private void CombineListToMesh() {
            var combineInstanceArray = new CombineInstance[MeshList.Count];

            int i = 0;
            var node = MeshList.First;
            while (node != null) {
                var next = node.Next;
                combineInstanceArray[i] = new CombineInstance();
                combineInstanceArray[i].mesh = node.Mesh.Mesh;
                _tempTrans.m03 = node.pos.x;
                _tempTrans.m13 = node.pos.y;
                combineInstanceArray[i].transform = _tempTrans;

                Jellies.ObjectPool.MeshHolderInstancePool.ReleaseReusable(node);
                node.Mesh.Return();

                node = next;
                i++;
            }

            CombinedMesh.CombineMeshes(combineInstanceArray);
        }

        public void Render(Vector2 position, float z, Vector3 scale, int layer, bool useStencil) {
            if (MeshList.Count == 0) { return; }

            var pos = (Vector3)position;
            pos.z = z;

            // The NO_EDGE flag is forwarded to the renderer as the final boolean.
            bool flatQuad = (RenderFlags & JellyRenderFlags.NO_EDGE) != 0;

            Jellies.JelliesRenderer.RenderJellyMesh(RenderType, CombinedMesh, pos, scale, layer, 0, useStencil, flatQuad);
        }
    }

    /// <summary>
    /// Per-cell state used while its node blends: the connection index and compound type last
    /// applied (-1 meaning empty) with their previous values, an optional running blend mesh, a
    /// lazily created static mesh holder and the top growth animation. StartBlendTo picks the
    /// animation, Render plays it, and Baked sets the resting state after a rebuild.
    /// </summary>
    public class Tile {
        public int connectionIndex = 0;
        public int prevConnectionIndex = 0;
        /// <summary>
        /// Set through SetAnimationFlag; it is the other end of the connection blend in
        /// StartNewBlend and StartPrepareRemoveConnectionBlend.
        /// </summary>
        public int existingConnectionIndex = 0;

        public CompoundType compoundType;
        public CompoundType prevCompoundType;

        public JellyBlendMesh BlendMesh;

        public float BlendStartTime;
        public float BlendDuration;

        private JellyMeshHolder meshHolder = null;
        /// <summary>
        /// Assigning a holder while one is held logs an error, since the held one would not return
        /// to its pool; ReleaseMeshHolder clears it first.
        /// </summary>
        public JellyMeshHolder MeshHolder {
            get {
                return meshHolder;
            }
            set {
                if (meshHolder != null && value != null) {
                    UnityEngine.Debug.LogError("OH NO! leaking meshholders");
                }
                meshHolder = value;
            }
        }

        public AnimationCurve BlendCurve = Jellies.Meshes.JellyMergeCurve;

        /// <summary>
        /// Set before a blend starts and consumed by StartBlendTo, which copies it into
        /// PrevAnimationFlag and resets it to NONE; PrevAnimationFlag lets a repeated prepare flag
        /// skip restarting its animation.
        /// </summary>
        public JellyAnimationFlag CurrentAnimationFlag = JellyAnimationFlag.NONE;
        public JellyAnimationFlag PrevAnimationFlag = JellyAnimationFlag.NONE;

        /// <summary>
        /// topgrowth is the top growth currently shown; disapperTopgrowth is one playing its outro
        /// and takes precedence in Render. A topgrowthTime of 0 means draw at the target position
        /// and scale without animating.
        /// </summary>
        private TopgrowthBlueprint topgrowth;
        private TopgrowthBlueprint disapperTopgrowth;
        private float topgrowthTime;
        private float topgrowthDuration;

        private Vector3 topgrowthFromScale;
        private Vector3 topgrowthToScale = Vector3.one;
        private Vector2 topgrowthFromPos;
        private Vector2 topgrowthToPos;
        private AnimationCurve topgrowthCurve;

        /// <summary>
        /// Leaves the tile empty (-1) with no blend, mesh holder or top growth.
        /// </summary>
        public void Reset() {
            connectionIndex = -1;
            prevConnectionIndex = -1;
            StopBlend();
            ReleaseMeshHolder();
            topgrowth = null;
            disapperTopgrowth = null;

            topgrowthDuration = topgrowthTime = 0f;

            PrevAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// Shifts the current values into the prev fields; the branch checks in StartBlendTo
        /// compare them after this call.
        /// </summary>
        public void SetIndex(int newIndex, CompoundType newCompoundType) {
            prevConnectionIndex = connectionIndex;
            connectionIndex = newIndex;

            prevCompoundType = compoundType;
            compoundType = newCompoundType;
        }

        /// <summary>
        /// Sets the resting state after UpdateCombineMesh: the valid top growth for the recorded
        /// cell at full scale and no offset, with time 0 so it is drawn static.
        /// </summary>
        public void Baked() {
            disapperTopgrowth = null;
            topgrowth = Jelly.GetValidTopGrowth(connectionIndex, this.compoundType);
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthToScale = Vector3.one;
            topgrowthTime = 0f;
            PrevAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// Chooses the animation for a change of this cell and updates the recorded state. Top
        /// growth: an unchanged cell keeps its own; a new or different one plays an intro, except
        /// when a cell without one gains it with APPEAR_AS_MOVED; a lost one plays an outro only
        /// when the cell stays filled and the flag is not APPEAR_WITH_DIRECTION, otherwise it
        /// vanishes at once. The mesh blend then depends on whether a blend is already running.
        /// </summary>
        public void StartBlendTo(int nextConnectionIndex, CompoundType nextCompoundType, bool nextIsEmpty, Vector2 pos) {
            // Computed before SetIndex changes the recorded values below.
            bool diffrentTile = connectionIndex != nextConnectionIndex || this.compoundType != nextCompoundType;

            if (topgrowth != null) {
                if (diffrentTile) {
                    var nextTg = Jelly.GetValidTopGrowth(nextConnectionIndex, nextCompoundType);
                    if (nextTg != null) {
                        if (nextTg != topgrowth || CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                            topgrowth = nextTg;
                            StartTopgrowthIntro();
                        }
                    } else {
                        if (!nextIsEmpty && CurrentAnimationFlag != JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                            StartTopgrowthOutro();
                        } else {
                            topgrowthTime = 0f;
                        }
                        topgrowth = null;
                    }
                }
            } else {
                if (!nextIsEmpty) {
                    var nextTg = Jelly.GetValidTopGrowth(nextConnectionIndex, nextCompoundType);
                    if (nextTg != null) {
                        topgrowth = nextTg;
                        if (CurrentAnimationFlag != JellyAnimationFlag.APPEAR_AS_MOVED) {
                            StartTopgrowthIntro();
                        }
                    }
                }
            }

            // A blend is already running: the new state is applied and either a new blend starts
            // (compound changed), the running one is cut (shape changed) or a prepare blend may
            // start (same cell, new flag).
            if (BlendMesh != null) {
                if (!nextIsEmpty) {
                    ReleaseMeshHolder();
                    SetIndex(nextConnectionIndex, nextCompoundType);

                    if (prevCompoundType != this.compoundType) {
                        _StartStdBlend();
                        if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                            FireParticles(pos, ref Jellies.Particles.DirectionalJellyReplace);
                        }
                    } else {
                        // Only the connection index changed, so the tile snaps to the new shape:
                        // StopBlend drops the blend and its flag, and Render draws a fresh mesh
                        // holder.
                        if (connectionIndex != prevConnectionIndex) {
                            StopBlend();
                        } else {
                            if (PrevAnimationFlag != CurrentAnimationFlag) {
                                CheckForPrepareBlends();
                            }
                        }
                    }

                } else if (connectionIndex != -1) {
                    // The cell became empty: the recorded state becomes -1 and the blend is
                    // dropped; the particle effect is skipped for pick-ups.
                    SetIndex(-1, (CompoundType)(-1));

                    if (CurrentAnimationFlag != JellyAnimationFlag.REMOVE_AS_PICKED_UP) {
                        FireParticles(pos, ref Jellies.Particles.DestroyJelly);
                    }

                    StopBlend();
                }
            } else {
                // No blend running: a filled cell that was empty or changed compound gets a fresh
                // blend plus appear or replace particles, a shape change of the same compound gets
                // a transition blend from the previous to the new connection index, and an
                // unchanged cell may start a prepare blend.
                if (!nextIsEmpty) {

                    if (diffrentTile) {
                        ReleaseMeshHolder();
                        SetIndex(nextConnectionIndex, nextCompoundType);
                        if (prevConnectionIndex == -1 || prevCompoundType != this.compoundType) {
                            GetNewBlendMesh();
                            _StartStdBlend();

                            if (prevConnectionIndex != -1) {
                                if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                                   FireParticles(pos, ref Jellies.Particles.DirectionalJellyReplace);
                                }
                            } else {

                                if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                                    FireParticles(pos, ref Jellies.Particles.DirectionalJellyAppear);
                                }
                                if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_REAPPER ||
                                    CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_POPUP) {

                                    // GetNewBlendMesh here returns the blend mesh acquired above
                                    // to the pool, which also resets CurrentAnimationFlag to NONE,
                                    // before the reappear blend is configured.
                                    GetNewBlendMesh();
                                    StartReapperBlend();
                                    FireParticles(pos, ref Jellies.Particles.PopupJelly);
                                } else if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MOVED || CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_NEW) {
                                    FireParticles(pos, ref Jellies.Particles.DroppedJelly);
                                }
                            }
                        } else {
                            GetNewBlendMesh();
                            StartTransitionBlend(false);
                        }
                    } else {
                        CheckForPrepareBlends();
                    }
                    if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MERGE) {
                        FireParticles(pos, ref Jellies.Particles.CreateJelly);
                    }

                } else if (connectionIndex != -1) {
                    ReleaseMeshHolder();
                    SetIndex(-1, (CompoundType)(-1));
                    if (CurrentAnimationFlag != JellyAnimationFlag.REMOVE_AS_PICKED_UP) {
                        FireParticles(pos, ref Jellies.Particles.DestroyJelly);
                    }
                }
            }

            // Flags last for one StartBlendTo only.
            PrevAnimationFlag = CurrentAnimationFlag;
            CurrentAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// A held blend mesh is first released through StopBlend, which also resets
        /// CurrentAnimationFlag to NONE.
        /// </summary>
        private void GetNewBlendMesh() {
            if (this.BlendMesh != null) {
                StopBlend();
            }
            BlendMesh = Jellies.ObjectPool.BlendMeshPool.AcquireReusable();
        }

        /// <summary>
        /// Moves the cell's lower-left world position by (0.5, 0.5) to its center and to -1 on z; a
        /// cell at (4, 7) fires at (4.5, 7.5, -1).
        /// </summary>
        private static void FireParticles(Vector2 pos, ref ParticleEffect effect) {
            var _pos = new Vector3(0.5f, 0.5f, -1f) + (Vector3)pos;
            Jellies.Particles.FireEffect(ref effect, _pos);
        }

        /// <summary>
        /// Starts the shrink animation for PREPARE_REMOVE, including the top growth, or the
        /// connection blend toward existingConnectionIndex for PREPARE_REMOVE_CONNECTION, acquiring
        /// a blend mesh if none is held. Both return early when a blend mesh is held and the
        /// previous flag was PREPARE_REMOVE, so the animation is not restarted.
        /// </summary>
        private void CheckForPrepareBlends() {
            if (CurrentAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE) {
                if (BlendMesh == null) {
                    GetNewBlendMesh();
                } else if (PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE) {
                    return;
                }
                StartPrepareRemoveBlend();
                if (topgrowth != null) {
                    StartTopgrowthPrepareForRemove();
                }

            } else if (CurrentAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE_CONNECTION) {
                if (BlendMesh == null) {
                    GetNewBlendMesh();
                } else if (PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE) {
                    return;
                }
                StartPrepareRemoveConnectionBlend();
            }
        }

        /// <summary>
        /// The old top growth shrinks to zero height over TOPGROWTH_BLEND_DURATION (0.12 s) while
        /// the caller clears topgrowth.
        /// </summary>
        private void StartTopgrowthOutro() {
            disapperTopgrowth = topgrowth;
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthFromScale = Vector3.one;
            topgrowthToScale = new Vector3(1f, 0f, 1f);
            topgrowthTime = Time.time;
            topgrowthDuration = JellyMatrixMesh.TOPGROWTH_BLEND_DURATION;
            topgrowthCurve = Jellies.Meshes.JellyMergeCurve;
        }

        /// <summary>
        /// With AppersUp the top growth slides up by one unit at full size over BLEND_DURATION
        /// (0.22 s); otherwise it grows from zero height over 0.12 s. For APPEAR_WITH_DIRECTION
        /// that growth starts 0.22 s in the future: Render clamps the negative progress to 0, so it
        /// stays flat until the jelly's directional blend ends.
        /// </summary>
        private void StartTopgrowthIntro() {
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthToScale = Vector3.one;
            if (AppersUp()) {
                topgrowthFromScale = Vector3.one;
                topgrowthFromPos = Vector2.down;
                topgrowthTime = Time.time;
                topgrowthDuration = JellyMatrixMesh.BLEND_DURATION;
            } else {
                topgrowthFromScale = new Vector3(1f, 0f, 1f);
                topgrowthTime = Time.time + (CurrentAnimationFlag != JellyAnimationFlag.APPEAR_WITH_DIRECTION ? 0f : JellyMatrixMesh.BLEND_DURATION);
                topgrowthDuration = JellyMatrixMesh.TOPGROWTH_BLEND_DURATION;
            }
            topgrowthCurve = Jellies.Meshes.JellyMergeCurve;
        }

        /// <summary>
        /// Moves the top growth down by 0.1 and scales it to DOWNSCALE_FACTOR (0.85) over
        /// PREPARE_BLEND_DURATION (0.42 s) with the prepare curve.
        /// </summary>
        private void StartTopgrowthPrepareForRemove() {
            topgrowthFromPos = Vector2.zero;
            topgrowthToPos = Vector2.down * 0.1f;
            topgrowthFromScale = Vector3.one;
            topgrowthToScale = Vector3.one * JellyMatrixMesh.DOWNSCALE_FACTOR;
            topgrowthDuration = JellyMatrixMesh.PREPARE_BLEND_DURATION;
            topgrowthTime = Time.time;
            topgrowthCurve = Jellies.Meshes.JellyPrepareCurve;
        }

        /// <summary>
        /// True for APPEAR_WITH_DIRECTION when the last draw direction, negated, points down.
        /// </summary>
        private bool AppersUp() {
            return CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION && -Jellies.GuiManager.DrawItem.LastDrawDirection == Vector2.down;
        }

        /// <summary>
        /// Picks the directional or the new-cell blend from the flag; for other flags it does
        /// nothing.
        /// </summary>
        private void _StartStdBlend() {
            if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION) {
                StartDirectionBlend();
            } else if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MOVED) {
                StartNewBlend();
            }
        }

        // Returns true when the animation is finished
        public bool Render(Vector2 position, bool stencil) {
            // The mesh part is finished when no blend runs or its progress reached 1, the top
            // growth part when no animation is in progress; only both together return true.
            // Progress is (now - BlendStartTime) / BlendDuration clamped to 0..1: with start 10.0
            // s and duration 0.22 s, at 10.11 s it is 0.5 before the curve.
            bool result = false;
            var pos = new Vector3(position.x, position.y, 0f);
            if (BlendMesh != null) {
                float percentage = Mathf.Clamp01((Time.time - BlendStartTime) / BlendDuration);
                float percent = BlendCurve.Evaluate(percentage);
                if (percentage >= 1f) {
                    // On the finishing frame the blend mesh is released and the static mesh holder
                    // is created if needed and drawn, so the cell is never skipped for a frame.
                    StopBlend();
                    if (connectionIndex != -1) {
                        if (MeshHolder == null) {
                            InitMeshHolder();
                        }
                        Jellies.JelliesRenderer.RenderJellyMesh(MeshHolder.CurrentRenderType, MeshHolder.Mesh, pos, 0, stencil, false);
                    }
                    result = true;
                } else {
                    Mesh mesh = BlendMesh.Blend(percent);
                    Jellies.JelliesRenderer.RenderJellyMesh(BlendMesh.CurrentRenderType,
                                mesh, pos, Vector3.one, 0, BlendMesh.CurrentSort, stencil, false);
                }
            } else {
                if (connectionIndex != -1) {
                    if (MeshHolder == null) {
                        InitMeshHolder();
                    }
                    Jellies.JelliesRenderer.RenderJellyMesh(MeshHolder.CurrentRenderType, MeshHolder.Mesh, pos, 0, stencil, false);
                }
                result = true;
            }
            bool finished = true;

            // An outro is drawn until its time passes and is then dropped; it is eased with
            // BlendCurve rather than topgrowthCurve.
            if (disapperTopgrowth != null) {
                float blendTimePercentage = Mathf.Clamp01((Time.time - topgrowthTime) / topgrowthDuration);
                float blendPercent = BlendCurve.Evaluate(blendTimePercentage);
                if (blendTimePercentage < 1f) {
                    finished = false;
                    RenderTopgrowth(disapperTopgrowth,
                        position + Vector2.Lerp(topgrowthFromPos, topgrowthToPos, blendPercent),
                        Vector3.Lerp(topgrowthFromScale, topgrowthToScale, blendPercent));
                } else {
                    disapperTopgrowth = null;
                }
            } else if (topgrowth != null) {
                // Time 0 comes from Baked or a skipped intro: draw statically at the target
                // values.
                if (topgrowthTime == 0f) {
                    RenderTopgrowth(topgrowth, position + topgrowthToPos, topgrowthToScale);
                } else {
                    float blendTimePercentage = Mathf.Clamp01((Time.time - topgrowthTime) / topgrowthDuration);
                    float blendPercent = topgrowthCurve.Evaluate(blendTimePercentage);
                    var scale = Vector3.Lerp(topgrowthFromScale, topgrowthToScale, blendPercent);
                    var __pos = Vector2.Lerp(topgrowthFromPos, topgrowthToPos, blendPercent);
                    if (blendTimePercentage < 1f) {
                        finished = false;
                        RenderTopgrowth(topgrowth, position + __pos, scale);
                    } else {
                        topgrowthToPos = __pos;
                        topgrowthToScale = scale;
                        RenderTopgrowth(topgrowth, position + topgrowthToPos, topgrowthToScale);
                    }
                }
            }

            return result ? finished : false;
        }

        /// <summary>
        /// Offsets to the top center of the cell, matching CombineListToTopgrowthMesh.
        /// </summary>
        private void RenderTopgrowth(TopgrowthBlueprint tg, Vector2 position, Vector3 scale) {
            Jellies.JelliesRenderer.RenderJellyTopgrowthMesh(tg.mesh, position + new Vector2(0.5f, 1f), 0f, scale, 0);
        }

        /// <summary>
        /// Replaces any held holder with one popped from the pool for the recorded connection index
        /// and colors it as PopulateJellyCombineInstance does; Render calls it only for filled
        /// tiles.
        /// </summary>
        public void InitMeshHolder() {
            ReleaseMeshHolder();
            MeshHolder = Jellies.Meshes.JellyMeshLib.GetMeshPoolByConnectionIndex(connectionIndex).Pop();
            MeshHolder.Mesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType, MeshHolder.Mesh.vertexCount).buffer;
            int filledCount = compoundType.FilledCount;
            if (filledCount > 1) {
                MeshHolder.Mesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filledCount, MeshHolder.Mesh.vertexCount);
                MeshHolder.CurrentRenderType = JellyRenderType.MULTI;
            } else {
               MeshHolder.CurrentRenderType = Jelly.GetFirstRenderType(compoundType);
            }
        }

        /// <summary>
        /// Blends from the current shape to the blend mesh of connection index 0, passing
        /// Vector3.zero and a uniform DOWNSCALE_FACTOR vector, over 0.42 s with the prepare curve.
        /// </summary>
        public void StartPrepareRemoveBlend() {
            BlendMesh.SetBlendMeshesTo(
                Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex),
                Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(0),
                Vector3.zero, Vector3.one * JellyMatrixMesh.DOWNSCALE_FACTOR);
            _SetStdBlendParam(false, Jellies.Meshes.JellyPrepareCurve, JellyMatrixMesh.PREPARE_BLEND_DURATION);
        }

        public void StartPrepareRemoveConnectionBlend() {
            _StartStdBlend(connectionIndex, existingConnectionIndex, Jellies.Meshes.JellyPrepareCurve, JellyMatrixMesh.PREPARE_BLEND_DURATION);
        }

        public void StartNewBlend() {
            _StartStdBlend(existingConnectionIndex, connectionIndex);
        }

        /// <summary>
        /// The soft path continues from the blend mesh's current state toward the new shape when
        /// allowed and the previous flag was PREPARE_REMOVE_CONNECTION; otherwise it blends from
        /// prevConnectionIndex to connectionIndex.
        /// </summary>
        public void StartTransitionBlend(bool canSoftBlend) {

            if (canSoftBlend && PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE_CONNECTION) {
                BlendMesh.SetFromCurrentBlendMesh(Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex));
                _SetStdBlendParam(false);
            } else {
                _StartStdBlend(prevConnectionIndex, connectionIndex);
            }
        }

        /// <summary>
        /// Both ends use the same shape with Vector3.zero and a 0.6 vector, and the blend is sorted
        /// as background.
        /// </summary>
        public void StartReapperBlend() {
            var blendMesh = Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex);
            BlendMesh.SetBlendMeshes(blendMesh, blendMesh, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
            _SetStdBlendParam(true);
        }

        /// <summary>
        /// The second vector halves each axis the direction moves along; the two-argument Vector3
        /// constructor leaves its z at 0. A last draw direction of (-1, 0) gives direction (1, 0,
        /// 0.5) and (0.5, 1, 0).
        /// </summary>
        public void StartDirectionBlend() {

            Vector3 direction = GetInteractiveBlendDircetion();

            var blendMesh = Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex);
            BlendMesh.SetBlendMeshes(blendMesh, blendMesh, direction, new Vector3(direction.x == 0 ? 1f : 0.5f, direction.y == 0 ? 1f : 0.5f));
            _SetStdBlendParam(true);
        }

        /// <summary>
        /// Defaults are the merge curve and BLEND_DURATION (0.22 s).
        /// </summary>
        private void _StartStdBlend(int indexA, int indexB, AnimationCurve curve = null, float durations = JellyMatrixMesh.BLEND_DURATION) {
            BlendMesh.SetBlendMeshes(Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(indexA), Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(indexB));
            _SetStdBlendParam(false, curve, durations);
        }

        /// <summary>
        /// Applies color, uv2 and render type for the recorded compound type, then starts the clock
        /// now; a null curve falls back to the merge curve.
        /// </summary>
        private void _SetStdBlendParam(bool background, AnimationCurve curve = null, float durations = JellyMatrixMesh.BLEND_DURATION) {
            ResolveBlendMeshAttri(background);
            BlendStartTime = Time.time;
            BlendDuration = durations;
            BlendCurve = curve != null ? curve : Jellies.Meshes.JellyMergeCurve;
        }

        /// <summary>
        /// Multi-part compounds get uv2 from the filled count and MULTI; single ones clear uv2 and
        /// use their first render type. Background blends get sort 10, others 0.
        /// </summary>
        private void ResolveBlendMeshAttri(bool background) {
            BlendMesh.Color32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType,
                BlendMesh.GetMesh().vertexCount).buffer;

            int filledCount = compoundType.FilledCount;
            if (filledCount > 1) {
                BlendMesh.Uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filledCount, BlendMesh.GetMesh().vertexCount);
                BlendMesh.CurrentRenderType = JellyRenderType.MULTI;
            } else {
                BlendMesh.Uv2 = null;
                BlendMesh.CurrentRenderType = Jelly.GetFirstRenderType(compoundType);
            }
            BlendMesh.CurrentSort = background ? 10 : 0;
        }

        /// <summary>
        /// Returns the blend mesh to the pool and clears the start time, curve and
        /// CurrentAnimationFlag; without a held blend mesh it does nothing, flag included.
        /// </summary>
        public void StopBlend() {
            if (BlendMesh != null) {
                Jellies.ObjectPool.BlendMeshPool.ReleaseReusable(BlendMesh);
                BlendMesh = null;
                BlendStartTime = 0f;
                BlendCurve = Jellies.Meshes.JellyMergeCurve;

                CurrentAnimationFlag = JellyAnimationFlag.NONE;
            }
        }

        /// <summary>
        /// Returns the held mesh holder to its pool and clears the reference so a later assignment
        /// does not log a leak.
        /// </summary>
        public void ReleaseMeshHolder() {
            if (MeshHolder != null) {
                MeshHolder.Return();
                MeshHolder = null;
            }
        }

        /// <summary>
        /// Negates the last draw direction and sets z to 0.5; (0, -1) becomes (0, 1, 0.5).
        /// </summary>
        private static Vector3 GetInteractiveBlendDircetion() {
            Vector3 dir = (Vector3)(-Jellies.GuiManager.DrawItem.LastDrawDirection);
            dir.z = 0.5f;
            return dir;
        }

    }

    /// <summary>
    /// Nodes per side of the section; the grid holds 8 * 8 = 64 nodes.
    /// </summary>
    public const int nodeWidthCount = 8;

    /// <summary>
    /// Durations are seconds of Time.time; DOWNSCALE_FACTOR is the scale that prepare animations
    /// shrink to.
    /// </summary>
    private const float BLEND_DURATION = 0.22f;
    public const float PREPARE_BLEND_DURATION = 0.42f;
    private const float TOPGROWTH_BLEND_DURATION = 0.12f;
    public const float DOWNSCALE_FACTOR = 0.85f;

    /// <summary>
    /// Set by InitMatrix and read by UpdateMesh and Render.
    /// </summary>
    private JellyMatrix matrix;
    private readonly Node[] nodes;

    /// <summary>
    /// bounds.position is the section's world origin, used for node WorldBounds and as the draw
    /// origin of combined meshes.
    /// </summary>
    private Rect bounds;

    /// <summary>
    /// Cells per node on each axis, SectionSize divided by nodeWidthCount; a 64 by 64 section, for
    /// example, gives nodes of 8 by 8 cells.
    /// </summary>
    private Vector2i nodeSize;

    /// <summary>
    /// Nodes are laid out row by row, so node (x, y) sits at index y * 8 + x, the same index
    /// SetAnimationFlag computes.
    /// </summary>
    public JellyMatrixMesh() {
        nodes = new Node[nodeWidthCount * nodeWidthCount];
        nodeSize = Jellies.Settings.SectionSize / nodeWidthCount;
        int i = 0;
        for (int y = 0; y < nodeWidthCount; y++) {
            for (int x = 0; x < nodeWidthCount; x++) {
                nodes[i] = new Node(new Vector2i(x * nodeSize.X, y * nodeSize.Y), nodeSize);
                i++;
            }
        }
    }

    /// <summary>
    /// Binds the matrix and world bounds, then initializes every node and builds its combined
    /// meshes; must run before UpdateMesh or Render.
    /// </summary>
    public void InitMatrix(JellyMatrix matrix, Rect bounds) {
        this.matrix = matrix;
        this.bounds = bounds;

        for (int i = 0; i < nodes.Length; i ++) {
            nodes[i].Init(bounds.position);
            nodes[i].UpdateCombineMesh(matrix);
        }
    }

    /// <summary>
    /// Only nodes whose section-local LocalBounds pass HitTest against updateBounds are checked,
    /// and only those ValidateMeshState reports changed start blending; the rest keep drawing their
    /// combined meshes.
    /// </summary>
    public void UpdateMesh(Rect updateBounds) {
        int combinedCount = 0;
        foreach (var node in nodes) {
            if (updateBounds.HitTest(node.LocalBounds)) {
                if (node.ValidateMeshState(matrix)) {
                    node.StartBlend(matrix);
                }
            }
            if (node.GotCombinedMeshes) {
                combinedCount++;
            }
        }

    }

    /// <summary>
    /// Nodes whose WorldBounds pass HitTest with the frustum are drawn. Blending nodes draw tile by
    /// tile and advance their blend; steady nodes first release tile meshes left from a finished
    /// blend, then draw their combined meshes at the section origin.
    /// </summary>
    public void Render(Rect frustum) {
        foreach (var node in nodes) {
            if (frustum.HitTest(node.WorldBounds)) {
                if (node.IsBlending) {
                    node.RenderAndUpdateBlend(matrix);
                } else {
                    if (node.DirtyTiles) {
                        node.CleanTiles();
                    }
                    if (node.GotCombinedMeshes) {
                        node.RenderCombinedMeshes(bounds.position, 0.0f,Vector3.one, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// position is a section-local cell position and must lie inside the section, as nothing clamps
    /// it. With nodes of 8 by 8, (13.7, 5.2) truncates to cell (13, 5): node column 1, row 0, index
    /// 1, and local tile (5, 5).
    /// </summary>
    public void SetAnimationFlag(Vector2 position, JellyAnimationFlag animationFlag, int existingConnections = 0) {
        int nodeY = (int)position.y / nodeSize.Y;
        int nodeX = (int)position.x / nodeSize.X;
        int nodeI = nodeY * nodeWidthCount + nodeX;

        var node = nodes[nodeI];
        node.SetAnimationFlag(new Vector2i((int)position.x - node.position.X, (int)position.y - node.position.Y), animationFlag, existingConnections);
    }

    /// <summary>
    /// Resets every node; InitMatrix rebuilds them.
    /// </summary>
    public void Reset() {
        for (int i = 0; i < nodes.Length; i ++) {
            nodes[i].Reset();
        }
    }


    /// <summary>
    /// Shared translation matrix for all combine calls; it starts as identity and only m03 and m13
    /// are overwritten per entry.
    /// </summary>
    static Matrix4x4 _tempTrans = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
}
