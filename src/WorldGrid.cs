/*
 * Presents the saved worlds as pages of six cells, with swiping, tapping, deleting and page
 * indicators. Three cell lists are kept, for the previous, current and next pages. Sequence index
 * 0 is the fixed NewWorldCell, and saved world k sits at index k+1. Setup must run first; its Show
 * loads the worlds, builds indicators, fills pages 0 and 1 and measures the cell size. Each Tick
 * reads the pan/tap gesture: a tap selects a cell, a pan drags all three pages, and a release runs
 * a cell's action, turns the page or springs back. Turning rotates the lists, returns dropped
 * cells to the pool and loads the new neighbour.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldGrid : MasterBehaviour
{
    public GridCell GridCellTemplate;         // template of a cell
    public GridCell NewWorldCell;             // cell that clicks you into creating a new world
    public PageIndicator PageIndicatorTemplate;        // template of page indicator
    public PageIndicator PageIndicatorMoreTemplate;    // template of the more indicator (when the number of pages is greater than allowed direct indicator limit - circle with three dots( ... ))
    public DeleteModeToggleButton DeleteModeButton;    // object that toggles delete mode
    public WorldPageButton LeftPageButton;    // object that is in charge of going to lower page
    public WorldPageButton RightPageButton;   // object that is in charge of going to higher page

    /// <summary>
    /// Beyond this many pages, only this many direct indicators are made, plus one "more"
    /// indicator.
    /// </summary>
    const int MAX_PAGE_INDICATORS = 17;
    const int WorldsPerPage = 6;
    /// <summary>
    /// Compared with the smoothed horizontal pan speed, to tell a tap from a fling.
    /// </summary>
    const float panSpeedThreshold = 0.05f;

    float GridCellSize;             // size of the uniform grid cell
    Bounds PageIndicatorBounds;

    TouchReceiver touchReceiver;
    PanTapGesture panTapGesture;

    /// <summary>
    /// The drag distance in world units, added to every cell's x in PositionForPageIndex.
    /// </summary>
    Vector2 panOffset;
    Vector2 panSpeed;
    /// <summary>
    /// The cell under the tap that started the touch; it is deselected and cleared once the touch
    /// pans.
    /// </summary>
    GridCell panOverCell;

    float screenWidth;

    bool deleteMode = false;
    List<WorldMetadata> worlds;

    ReusePool<WorldGridCell> gridCellPool;
    /// <summary>
    /// Index 0 holds the previous page, 1 the current and 2 the next; LoadedCellsForPage maps an
    /// absolute page number onto these.
    /// </summary>
    List<GridCell>[] loadedPages = new List<GridCell>[3];    // cells which are in the grid which rotate once we pan
    /// <summary>
    /// Stays -1 until Show sets it to 0.
    /// </summary>
    int page = -1;

    List<PageIndicator> pageIndicators;
    public Transform PageIndicatorsTransform;    // parent of all page indicators
    public Transform CellsTransform;    // parent of all cells

    bool active;

    public List<GridCell> CurrentPage
    {
        get
        {
            return loadedPages[1];
        }
        set
        {
            loadedPages[1] = value;
        }
    }

    public List<GridCell> PreviousPage
    {
        get
        {
            return loadedPages[0];
        }
        set
        {
            loadedPages[0] = value;
        }
    }

    public List<GridCell> NextPage
    {
        get
        {
            return loadedPages[2];
        }
        set
        {
            loadedPages[2] = value;
        }
    }

    public int Page
    {
        get
        {
            return page;
        }
        set
        {
            // Only the indicators are refreshed here; callers load and lay out the cells
            // themselves.
            page = value;
            UpdatePage();
        }
    }

    int WorldCount
    {
        get
        {
            // The extra entry is NewWorldCell: 11 worlds give 12 entries and 2 pages, while 12
            // worlds give 13 entries and 3 pages.
            return worlds.Count + 1;
        }
    }

    int PageCount
    {
        get
        {
            return Mathf.CeilToInt(WorldCount / (float)WorldsPerPage);
        }
    }

    int GetTargetPageIndicatorCount()
    {
        int indicators = Mathf.Min(MAX_PAGE_INDICATORS, PageCount);
        // A lone page gets no indicators.
        if (indicators == 1)
        {
            return 0;
        }
        else
        {
            return indicators;
        }
    }


    public override void Setup()
    {
        screenWidth = ScreenAlign.ScreenSizeInWorld(Camera.main).x;
        touchReceiver = new TouchReceiver(TouchPriority.WORLD, null, enabled: false, debugMode: false);
        // The threshold is in world units, as positionFunc gives them (10 would span most of the
        // screen, so no swipe would page).
        panTapGesture = new PanTapGesture(touchReceiver, panThreshold: 0.4f, positionFunc: touch => Camera.main.ScreenToWorldPoint(touch.Position));

        // New cells start inactive under CellsTransform; LayoutCells activates them when it places
        // them.
        gridCellPool = new ReusePool<WorldGridCell>(WorldsPerPage, WorldsPerPage * 3, () =>
        {
            var cell = Instantiate(GridCellTemplate) as WorldGridCell;
            cell.transform.parent = CellsTransform;
            cell.transform.localRotation = Quaternion.identity;
            cell.Active = false;
            cell.WorldGrid = this;

            return cell;
        });

        // The lists must exist before Show loads any page into them.
        for (int i = 0; i < loadedPages.Length; i++)
        {
            loadedPages[i] = new List<GridCell>();
        }

        pageIndicators = new List<PageIndicator>();

        Show();

        SetPageButtonsActive(false);
    }

    void HideNonvisibleCells()
    {
        foreach (var cell in PreviousPage)
        {
            cell.gameObject.SetActive(false);
        }

        foreach (var cell in NextPage)
        {
            cell.gameObject.SetActive(false);
        }
    }

    void ShowAllCells()
    {
        foreach (var list in loadedPages)
        {
            foreach (var cell in list)
            {
                cell.gameObject.SetActive(true);
            }
        }
    }

    public override void Tick()
    {
        // The first current cell stands for the whole page's scroll state, since LayoutCells
        // retargets every loaded cell together.
        var currentGridCell = CurrentPage[0];

        if (active)
        {
            // While a slide runs without a pan, touches are ignored and the side pages are shown
            // so they slide in view; otherwise the side pages, which lie a screen width away, are
            // hidden.
            if (!panTapGesture.PullIsPanning() && currentGridCell.IsScrolling)
            {
                touchReceiver.Disable();
                ShowAllPages();
            }
            else
            {
                touchReceiver.Enable();
                HideSidePages();
            }
        }

        // The page buttons appear only when nothing is scrolling, panning or just released;
        // SetPageButtonsActive also keeps them off at the edges.
        SetPageButtonsActive(!(currentGridCell.IsScrolling || panTapGesture.PullIsPanning() || panTapGesture.PullPanReleased()));

        // A press hit-tests the current page, selects the cell under the touch and resets the
        // speed, so a later fling is measured fresh.
        if (panTapGesture.PullTapPressed())
        {
            var position = panTapGesture.PullPanPositions();
            panOverCell = GridCellAtPosition(position);
            if (panOverCell != null)
            {
                panOverCell.Selected = true;
            }
            panSpeed = Vector2.zero;
        }

        if (panTapGesture.PullIsPanning())
        {
            // A lerp weight of 0.7 favours the latest translation: from 0 toward 0.1, speed
            // becomes 0.07.
            panSpeed = Vector2.Lerp(panSpeed, panTapGesture.PullTranslation(), 0.7f);

            if (panOverCell != null)
            {
                panOverCell.Selected = false;
                panOverCell = null;
            }

            if (panOverCell == null)
            {
                // The offset is measured from the pan start, so it is the total drag, and a
                // non-animated Layout keeps the cells under the finger.
                panOffset = panTapGesture.PullPanPositions() - panTapGesture.PullPanStartPositions();
                Layout();
            }
        }
        else if (panTapGesture.PullReleased())
        {
            OnRelease();
        }
        else if (!currentGridCell.IsScrolling)
        {
            // Screenshots load only on frames with no pan, no release and no scrolling.
            LoadScreenshotInPages();
        }
    }

    void OnRelease()
    {
        // A release counts as a tap on the cell only if the horizontal speed stayed below the
        // threshold.
        if (panOverCell && Mathf.Abs(panSpeed.x) < panSpeedThreshold)
        {
            panOverCell.Selected = false;

            panOverCell.PerformAction();
        }
        else if (panTapGesture.PullPanReleased())
        {
            var x = panOffset.x;
            panOffset = Vector2.zero;
            // A page turns if the drag passes 30% of the screen width, or if a fling outruns the
            // threshold in the drag's direction. With width 10, a drag of x = 2 and speed 0.06
            // goes back one page; dragging right (x > 0) means the previous page.
            if (x > 0.3 * screenWidth || (panSpeed.x > panSpeedThreshold && x > 0))
            {
                if (Page > 0)
                {
                    var nextPageSound = JelliesAudioHubWorldSelect.Instance.NextPage;
                    WorldSelect.Audio.PlayEffect(nextPageSound, 1, -1);

                    DecrementPage();
                    return;
                }
            }
            else if (x < -0.3 * screenWidth || (panSpeed.x < -panSpeedThreshold && x < 0))
            {
                if (Page < PageCount - 1)
                {
                    var nextPageSound = JelliesAudioHubWorldSelect.Instance.NextPage;
                    WorldSelect.Audio.PlayEffect(nextPageSound, 1, -1);

                    IncrementPage();
                    return;
                }
            }

            // Reached when no page turns, such as at the first or last page or after a short, slow
            // drag: the cells animate back to rest.
            Layout(animated: true);
        }

        // Deselects on every release path that did not return early.
        if (panOverCell)
        {
            panOverCell.Selected = false;
        }
    }

    void ShowAllPages()
    {
        foreach (var c in PreviousPage)
        {
            c.Show();
        }

        foreach (var c in CurrentPage)
        {
            c.Show();
        }

        foreach (var c in NextPage)
        {
            c.Show();
        }
    }

    void HideSidePages()
    {
        foreach (var c in PreviousPage)
        {
            c.Hide();
        }

        foreach (var c in NextPage)
        {
            c.Hide();
        }
    }

    /// <summary>
    /// Drops the drag and snaps the cells back without animation.
    /// </summary>
    void ForceEndPan()
    {
        panOffset = Vector2.zero;
        Layout();
        if (panOverCell)
        {
            panOverCell.Selected = false;
        }
    }

    public void Show()
    {
        LoadWorlds();
        SetupPageIndicators();
        Page = 0;
        LoadPage(Page);
        LoadPage(Page + 1);

        // Measured after loading, because it needs CurrentPage[0], and Layout relies on this size.
        GridCellSize = RecursiveAdditions.TotalBounds(CurrentPage[0].gameObject).size.x;
        Layout();
    }

    public void IncrementPage()
    {
        if (panOverCell)
        {
            panOverCell.Selected = false;
        }

        // Page is raised before LoadPage, because LoadedCellsForPage maps relative to Page, so
        // Page + 1 fills the fresh next list.
        var page = PreviousPage;
        PreviousPage = CurrentPage;
        CurrentPage = NextPage;
        NextPage = new List<GridCell>();

        Page++;
        UnloadPage(page);
        LoadPage(Page + 1);

        Layout(animated: true);
    }

    public void DecrementPage()
    {
        if (panOverCell)
        {
            panOverCell.Selected = false;
        }

        var page = NextPage;
        NextPage = CurrentPage;
        CurrentPage = PreviousPage;
        PreviousPage = new List<GridCell>();

        Page--;
        UnloadPage(page);
        LoadPage(Page - 1);

        Layout(animated: true);
    }

    /// <summary>
    /// The deleted cell goes from the current page, the storage, the world list and onto the pool;
    /// the next page's first cell then moves up to fill the gap.
    /// </summary>
    public void DeleteCell(WorldGridCell cell)
    {
        Analytics.SendDeletedWorldEvent();
        CurrentPage.Remove(cell);
        DataManager.RemoveWorld(cell.Data.Id);

        worlds.Remove(cell.Data);
        cell.Active = false;
        gridCellPool.ReleaseReusable(cell);

        if (CurrentPage.Count == 0)
        {
            DecrementPage();
        }

        if (NextPage.Count > 0)
        {
            CurrentPage.Add(NextPage[0]);

            NextPage.RemoveAt(0);

            // With i = WorldsPerPage this gives the last slot of a page. On page 1, after a
            // deletion the old index 12 has moved up; next holds the new 12–16, so index 2·6+6−1 =
            // 17 is appended if it exists.
            var nextItem = WorldIndexFromPageIndex(Page + 1, WorldsPerPage);
            if (nextItem < WorldCount)
            {
                NextPage.Add(CellForWorldIndex(nextItem));
            }
        }

        // Trailing indicators are destroyed until the count equals the target plus the "more"
        // indicator, re-laying the row after each removal.
        while (GetTargetPageIndicatorCount() + (PageCount > MAX_PAGE_INDICATORS ? 1 : 0) < pageIndicators.Count)
        {
            var index = pageIndicators.Count - 1;
            var indicator = pageIndicators[index];
            pageIndicators.RemoveAt(index);
            Destroy(indicator.gameObject);
            UpdatePage();
            LayoutPageIndicators();
        }

        Layout(animated: true);
        // Flips delete mode silently; ToggleDeleteMode then re-lays the cells so each gets the new
        // mode.
        ToggleDeleteMode(playSound: false);
    }

    public void ToggleDeleteMode(bool playSound = true)
    {
        deleteMode = !deleteMode;

        // With playSound, switching on plays the On sound and switching off plays the Off sound;
        // without it, neither plays.
        if (deleteMode && playSound != false)
        {
            var toggleDeleteSound = JelliesAudioHubWorldSelect.Instance.ToggleDeleteOn;
            WorldSelect.Audio.PlayEffect(toggleDeleteSound, 1, -1);
        }
        else if(playSound)
        {
            var toggleDeleteSound = JelliesAudioHubWorldSelect.Instance.ToggleDeleteOff;
            WorldSelect.Audio.PlayEffect(toggleDeleteSound, 1, -1);
        }

        DeleteModeButton.SetDeleteMode(deleteMode);
        LayoutCells();
    }

    void SetPageButtonsActive(bool active)
    {
        // On the first or last page the matching button is forced off whatever active says.
        LeftPageButton.SetActive(Page == 0 ? false : active, animated: true);
        RightPageButton.SetActive(Page == PageCount - 1 ? false : active, animated: true);
    }

    void UpdatePage()
    {
        LayoutPageIndicators();
    }

    void SetupPageIndicators()
    {
        int pageIndicatorCount = GetTargetPageIndicatorCount();
        for (int i = 0; i < pageIndicatorCount; i++)
        {
            var pageIndicator = Instantiate(PageIndicatorTemplate);
            pageIndicator.transform.parent = PageIndicatorsTransform;
            pageIndicator.transform.localRotation = Quaternion.identity;
            pageIndicator.gameObject.SetActive(true);

            pageIndicators.Add(pageIndicator);
        }

        // Create "..." page indicator if page count is more than maximum displayable indicators
        if (PageCount > MAX_PAGE_INDICATORS)
        {
            var dotDotDotIndicator = Instantiate(PageIndicatorMoreTemplate);
            dotDotDotIndicator.transform.parent = PageIndicatorsTransform;
            dotDotDotIndicator.transform.localRotation = Quaternion.identity;
            dotDotDotIndicator.gameObject.SetActive(true);
            pageIndicators.Add(dotDotDotIndicator);
        }

        // The first indicator's bounds set the spacing for the whole row; with no indicators the
        // bounds stay default.
        PageIndicatorBounds = pageIndicatorCount > 0 ? RecursiveAdditions.TotalBounds(pageIndicators[0].gameObject) : default(Bounds);
    }

    GridCell GridCellAtPosition(Vector2 position)
    {
        // Each ray starts at the camera's z and points forward up to 100 units; only current-page
        // cells are tested, and the first hit wins.
        var zDist = Camera.main.transform.position.z;
        foreach (var cell in CurrentPage)
        {
            RaycastHit hit;
            if (cell.Colli.Raycast(new Ray(new Vector3(position.x, position.y, zDist), Vector3.forward), out hit, 100))
            {
                return cell;
            }
        }

        return null;
    }

    void LoadScreenshotInPages()
    {
        foreach (var list in loadedPages)
        {
            foreach (var cell in list)
            {
                var worldGridCell = cell as WorldGridCell;
                if (worldGridCell != null)
                {
                    worldGridCell.LoadScreenshot();
                }
            }
        }
    }

    void LoadWorlds()
    {
        worlds = DataManager.ListWorlds();
    }

    public List<GridCell> LoadedCellsForPage(int page)
    {
        // Page − 1 maps to 0, Page to 1 and Page + 1 to 2.
        return loadedPages[page - Page + 1];
    }

    int WorldIndexFromPageIndex(int page, int i)
    {
        return page * WorldsPerPage + i - 1;
    }

    GridCell CellForWorldIndex(int i)
    {
        // NewWorldCell is a single fixed cell and never comes from the pool; index i ≥ 1 binds
        // pooled cells to worlds[i − 1].
        if (i == 0)
        {
            return NewWorldCell;
        }
        else
        {
            var cell = gridCellPool.AcquireReusable();
            var data = worlds[i - 1];
            cell.Data = data;
            return cell;
        }
    }

    void LoadPage(int page)
    {
        var cells = LoadedCellsForPage(page);
        // Cleared first, so an out-of-range page, such as page −1 seen from page 0, leaves an
        // empty list.
        cells.Clear();
        if (page < 0 || page >= PageCount)
        {
            return;
        }

        // For page 1 with 8 entries, this loads indices 6 and 7.
        for (int i = page * WorldsPerPage; i < WorldCount && i < (page + 1) * WorldsPerPage; i++)
        {
            var cell = CellForWorldIndex(i);
            cells.Add(cell);
        }
    }

    void UnloadPage(List<GridCell> page)
    {
        foreach (var cell in page)
        {
            // NewWorldCell is deactivated but kept out of the pool.
            var worldCell = cell as WorldGridCell;
            cell.Active = false;
            if (worldCell != null)
            {
                gridCellPool.ReleaseReusable(worldCell);
            }
        }
    }

    /// <summary>
    /// Places slot i in 3 columns by 2 rows with a 0.2 gap, with neighbouring pages one screen
    /// width apart. For cell size 1, slot 4 sits at x = −1.7 + 0.5 + 1.2 = 0 plus offsets, y = 1.1
    /// − 0.5 − 1.2 = −0.6, z = 6.
    /// </summary>
    Vector3 PositionForPageIndex(int page, int i)
    {
        float gridCellSize = GridCellSize, _screenWidth = screenWidth;
        float pageXOffset = (page - Page) * _screenWidth;
        float h = 0.20f;
        float cellIndexSize = gridCellSize + h;
        float gridWidth = cellIndexSize * 6.0f / 2 - h;
        float gridHeight = cellIndexSize * 2 - h;

        Vector3 offset = new Vector3(
            panOffset.x + pageXOffset - gridWidth / 2 + gridCellSize / 2 + i % 3 * cellIndexSize,
            gridHeight / 2 - gridCellSize / 2 - cellIndexSize * (i / 3),
            10 - i
        );

        return offset;
    }

    void Layout(bool animated = false)
    {
        LayoutCells(animated);
    }

    void LayoutPageIndicators()
    {
        int indicatorCount = pageIndicators.Count;

        float hSpacing = 0.20f;
        float indicatorSize = PageIndicatorBounds.size.x;
        float cellIndexSize = indicatorSize + hSpacing;
        float gridWidth = cellIndexSize * indicatorCount - hSpacing;

        float yOffset = -0.5f;
        // The row is aligned to the screen's bottom edge with a 0.5 offset.
        var yPos = ScreenAlign.YPositionWithAlignmentOffset(Camera.main, VerticalAlignment.Down, yOffset, PageIndicatorBounds);
        for (int i = 0; i < indicatorCount; i++)
        {
            pageIndicators[i].transform.position =
                new Vector3(-gridWidth / 2 + indicatorSize / 2 + i * cellIndexSize,
                            yPos,
                            0);

            // The highlight is capped at index 17: with more than 17 pages, pages 17 and up light
            // the "more" indicator that sits at that index.
            pageIndicators[i].Selected = i == Mathf.Min(MAX_PAGE_INDICATORS, this.page);
        }
    }

    void LayoutCells(bool animated = false)
    {
        // Only the three loaded pages are placed; world positions are turned into local ones
        // through this grid's transform.
        for (int i = Page - 1; i <= Page + 1; i++)
        {
            var cells = LoadedCellsForPage(i);
            for (int j = 0; j < cells.Count; j++)
            {
                var cell = cells[j];
                cell.Active = true;
                cell.SetTargetLocalPositionAnimated(transform.InverseTransformPoint(PositionForPageIndex(i, j)), animated);
                cell.SetDeleteMode(deleteMode);
            }
        }
    }

    public void Activate()
    {
        active = true;
        touchReceiver.Enable();
    }

    /// <summary>
    /// Ends any pan by snapping back and hides the side pages, so the grid stops in a settled
    /// state.
    /// </summary>
    public void Deactivate()
    {
        active = false;
        touchReceiver.Disable();
        ForceEndPan();
        HideSidePages();
    }
}
