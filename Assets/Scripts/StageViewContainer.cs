/*
 * Builds and drives a horizontally paged stage map: one 720-unit-wide background per stage group,
 * stage point buttons placed on it from stage data, and lines with arrows joining consecutive
 * points of the same group. ResetViewContainer builds everything on its first call and only
 * refreshes point state on later calls, using isInitContainer to tell the two apart; either way it
 * centres the view on the player's current group. Paging by the Pre/Next buttons or by dragging,
 * and the showing or hiding of those buttons, all read the SpringPanel target x, where page n sits
 * at x = -720n. Selecting a stage fills the info popup and stores selectedStageData, which
 * OnStartStage later hands to the lobby controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageViewContainer : MonoBehaviour
{
	public UIScrollView scrollView = null;
    
    /// <summary>
    /// False until ResetViewContainer's build branch has run; after that, later calls take the
    /// refresh branch instead of instantiating everything again.
    /// </summary>
    public bool isInitContainer = false;
    /// <summary>
    /// Indexed by StageData.index, so stage indices must run from 0 to the stage count minus one
    /// with no duplicates; it is filled only by the build branch, and the refresh branch relies on
    /// it.
    /// </summary>
    private StagePointContainer[] stagePoints = null;

    public GameObject stageInfoPopup = null;

    /// <summary>
    /// Set by OnSelectedStage or OnQuickStartStage; OnStartStage passes whatever is stored here at
    /// that moment, so one of those must run first.
    /// </summary>
    public StageData selectedStageData = null;
    /// <summary>
    /// Zero-based page, that is stage group, that the view is centred on.
    /// </summary>
    private int scrollViewCenterIndex = 0;

    /// <summary>
    /// One background per stage group in creation order; element i sits at local x = 720 * i, which
    /// all the paging arithmetic depends on.
    /// </summary>
    private List<GameObject> backgrounds = new List<GameObject>();
    
    /// <summary>
    /// Set for the 0.5 s of a GoPrev or GoNext coroutine so that repeated presses during the spring
    /// move are ignored.
    /// </summary>
    private bool isGoPrev = false;
    private bool isGoNext = false;
    
    /// <summary>
    /// Subscribes the drag-finished handler on every enable; OnDisable removes it again, so
    /// repeated enable and disable cycles do not stack handlers.
    /// </summary>
    public void OnEnable()
    {
        // The panel starts fully transparent each time the view is shown.
        scrollView.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
        UIHelper.ResetForwardTweener(scrollView.gameObject, true);

        scrollView.onDragFinishedCustom += OnDragFinishedCustom;
    }

    public void ResetViewContainer()
    {
        scrollViewCenterIndex = 0;
        // Data for the stage the player is on now; its stageGroup decides which page to centre on.
        StageData clearedData = GameDataBase.GetInstance().GetStageData(Common.mainUserInfo.currentStageIndex);
        if (isInitContainer)
        {    
            // Points with an index above currentStageIndex get true as the first argument, the
            // same value SetStagePoint receives in the build branch.
            foreach (var stagePoint in stagePoints)
                stagePoint.RefrashStagePoint(stagePoint.stageData.index > Common.mainUserInfo.currentStageIndex , Common.mainUserInfo.currentMedalTypes[stagePoint.stageData.index]);

            // If no stage data is found for currentStageIndex, the centre starts at
            // backgrounds.Count, one past the last page; once currentStageIndex reaches the stage
            // count it is stepped back by one. Example: 3 backgrounds, 30 stages,
            // currentStageIndex 30 with no data found gives 3, then 2, the last page.
            if (clearedData != null)
                scrollViewCenterIndex = clearedData.stageGroup;
            else
                scrollViewCenterIndex = backgrounds.Count;

            if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().stageDatase.Count)
                scrollViewCenterIndex--;

            // Unlike the build branch, which sets a drag amount, the refresh branch scrolls by
            // centring on the background object itself.
            scrollView.gameObject.GetComponent<UICenterOnChild>().CenterOn(backgrounds[scrollViewCenterIndex].gameObject.transform);
            
            // The choice compares against stage count / 10 - 1: with 30 stages, page 2 shows only
            // Pre; otherwise a currentStageIndex below 10 shows only Next, and anything else shows
            // both.
            if (scrollViewCenterIndex == GameDataBase.GetInstance().stageDatase.Count / 10 - 1)
            {
                gameObject.transform.Find("Select/Pre").gameObject.SetActive(true);
                gameObject.transform.Find("Select/Next").gameObject.SetActive(false);
            }
            else if (Common.mainUserInfo.currentStageIndex < 10)
            {
                gameObject.transform.Find("Select/Pre").gameObject.SetActive(false);
                gameObject.transform.Find("Select/Next").gameObject.SetActive(true);
            }
            else
            {
                gameObject.transform.Find("Select/Pre").gameObject.SetActive(true);
                gameObject.transform.Find("Select/Next").gameObject.SetActive(true);
            }
        }
        else
        {
			Dictionary<int, StageData> stageDatase = GameDataBase.GetInstance ().stageDatase;
			
            GameObject currentBackgroudObj = null;
            // localLoopCount counts the backgrounds created so far and gives each its 720-unit x
            // slot.
            int localLoopCount = 0; int index = 0;
			stagePoints = new StagePointContainer[stageDatase.Count];
            // Iteration follows the dictionary's enumeration order, and a new background is made
            // whenever a stage's group differs from the previous stage's, so stages of one group
            // must come out consecutively to share a background.
            foreach (var stageData in stageDatase)
            {
				StageData data = stageData.Value;
                int stageDateIndex = data.index;
                
				if(currentBackgroudObj == null || currentBackgroudObj.name != data.stageGroup.ToString())
				{
					currentBackgroudObj = Instantiate((GameObject)Common.ResourceLoad("Prefabs/UI/StageViewBackground", FileType.prefab, true), scrollView.gameObject.transform);
					currentBackgroudObj.name = data.stageGroup.ToString();
					// Page k of the strip sits at x = 720k; for example, the third background is
					// at 1440.
					currentBackgroudObj.transform.localPosition = new Vector3(720 * localLoopCount, 0.0f, 0.0f);
					currentBackgroudObj.transform.localScale = Vector3.one;
                    currentBackgroudObj.GetComponent<UITexture>().mainTexture = Common.ResourceLoad("Graphics/MapLobbyBackground/" + data.mapSceneName, FileType.prefab, true) as Texture;

                    UILabel chapterLabel = currentBackgroudObj.transform.Find("TopBG/TitleBG/Label").GetComponent<UILabel>();
					// Groups are zero-based, so group 0 is labelled CHAPTER 1.
					chapterLabel.text = "CHAPTER " + (data.stageGroup + 1).ToString();
					backgrounds.Add(currentBackgroudObj);
					++localLoopCount;
				}
                
                // Points are parented to their group's background and positioned in its local
                // space from the stage data.
                GameObject point = Instantiate((GameObject)Common.ResourceLoad("Prefabs/UI/StagePointContainer", FileType.prefab, true), currentBackgroudObj.transform);
                // The name carries the stage index, which OnSelectedStage parses to look the stage
                // up.
                point.name = data.index.ToString();
                point.transform.localPosition = new Vector3(data.stagePointPoz_X, data.stagePointPoz_Y, 0.0f);
                point.transform.localScale = new Vector3(data.stagePointScale, data.stagePointScale, data.stagePointScale);
                // The click handler receives the point object itself as its argument.
                UIHelper.AddOnClickEventForNGUI(this, point.GetComponent<UIButton>(), "OnSelectedStage", point);

                StagePointContainer stagePoint = point.GetComponent<StagePointContainer>();
                // Stages with an index above currentStageIndex get true as the second argument;
                // currentMedalTypes is read by stage index.
                stagePoint.SetStagePoint(data, data.index > Common.mainUserInfo.currentStageIndex, Common.mainUserInfo.currentMedalTypes[stageDateIndex]);
                stagePoints[stageDateIndex] = point.GetComponent<StagePointContainer>();
                index++;
            }
            
            isInitContainer = true;

            // Second pass over the placed points links each one to the next index when both share
            // a group, so the last point of a group and the final point get no link.
            for (int i = 0; i < stagePoints.Length; i++)
            {
                if (stagePoints.Length > i + 1 && stagePoints[i].stageData.stageGroup == stagePoints[i + 1].stageData.stageGroup)
                {
                    Vector3 startPos = stagePoints[i].gameObject.transform.localPosition;
                    Vector3 endPos = stagePoints[i + 1].gameObject.transform.localPosition;

                    // Line and arrow share the points' parent, so startPos and endPos, which are
                    // local positions, are in the same space as the new objects.
                    GameObject lineObj = Instantiate((GameObject)(Common.ResourceLoad("Prefabs/UI/MapBGLine",FileType.prefab, true)), stagePoints[i].gameObject.transform.parent);
                    lineObj.transform.localPosition = startPos;

                    Vector3 differenceVector = endPos - startPos;
                    // Angle of the segment in degrees, used to rotate both line and arrow; for
                    // example, from (0,0) to (100,100) gives 45.
                    float _angle = Mathf.Atan2(differenceVector.y, differenceVector.x) * Mathf.Rad2Deg;
                    lineObj.transform.rotation = Quaternion.Euler(0f, 0f, _angle);

                    // The line prefab is stretched along x by distance / 20, so a 100-unit gap
                    // gives an x scale of 5, with y fixed at 0.5.
                    float _lenght = Vector3.Distance(startPos, endPos) / 20.0f;
                    lineObj.transform.localScale = new Vector3(_lenght, 0.5f, 1);

                    GameObject arrowObj = Instantiate((GameObject)(Common.ResourceLoad("Prefabs/UI/MapBGArrow", FileType.prefab, true)), stagePoints[i].gameObject.transform.parent);
                    arrowObj.transform.localPosition = startPos;
                    // The arrow ends up at the segment midpoint; the assignment just above is
                    // overwritten.
                    arrowObj.transform.localPosition = new Vector3((startPos.x + endPos.x) / 2, (startPos.y + endPos.y) / 2, 0);
                    arrowObj.transform.rotation = Quaternion.Euler(0f, 0f, _angle);

                    // Links leading out of stages below currentStageIndex use the Clear child, a
                    // fixed colour from NGUIMath.HexToColor and full alpha on all five arrow
                    // sprites; the others show the Stage child and copy its sprite colour.
                    if (i < Common.mainUserInfo.currentStageIndex)
                    {
                        lineObj.transform.Find("Clear").gameObject.SetActive(true);
                        lineObj.transform.Find("Stage").gameObject.SetActive(false);

                        arrowObj.transform.Find("Sprite1").gameObject.GetComponent<UISprite>().color = NGUIMath.HexToColor(0xff9a00c8);
                        arrowObj.transform.Find("Sprite2").gameObject.GetComponent<UISprite>().color = NGUIMath.HexToColor(0xff9a00c8);
                        arrowObj.transform.Find("Sprite3").gameObject.GetComponent<UISprite>().color = NGUIMath.HexToColor(0xff9a00c8);
                        arrowObj.transform.Find("Sprite4").gameObject.GetComponent<UISprite>().color = NGUIMath.HexToColor(0xff9a00c8);
                        arrowObj.transform.Find("Sprite5").gameObject.GetComponent<UISprite>().color = NGUIMath.HexToColor(0xff9a00c8);
                        arrowObj.transform.Find("Sprite1").gameObject.GetComponent<UISprite>().alpha = 1.0f;
                        arrowObj.transform.Find("Sprite2").gameObject.GetComponent<UISprite>().alpha = 1.0f;
                        arrowObj.transform.Find("Sprite3").gameObject.GetComponent<UISprite>().alpha = 1.0f;
                        arrowObj.transform.Find("Sprite4").gameObject.GetComponent<UISprite>().alpha = 1.0f;
                        arrowObj.transform.Find("Sprite5").gameObject.GetComponent<UISprite>().alpha = 1.0f;
                    }
                    else
                    {
                        lineObj.transform.Find("Clear").gameObject.SetActive(false);
                        lineObj.transform.Find("Stage").gameObject.SetActive(true);

                        arrowObj.transform.Find("Sprite1").gameObject.GetComponent<UISprite>().color = lineObj.transform.Find("Stage").gameObject.GetComponent<UISprite>().color;
                        arrowObj.transform.Find("Sprite2").gameObject.GetComponent<UISprite>().color = lineObj.transform.Find("Stage").gameObject.GetComponent<UISprite>().color;
                        arrowObj.transform.Find("Sprite3").gameObject.GetComponent<UISprite>().color = lineObj.transform.Find("Stage").gameObject.GetComponent<UISprite>().color;
                        arrowObj.transform.Find("Sprite4").gameObject.GetComponent<UISprite>().color = lineObj.transform.Find("Stage").gameObject.GetComponent<UISprite>().color;
                        arrowObj.transform.Find("Sprite5").gameObject.GetComponent<UISprite>().color = lineObj.transform.Find("Stage").gameObject.GetComponent<UISprite>().color;
                    }

                    // In both cases the first and last arrow sprites are hidden, leaving the
                    // middle three visible.
                    arrowObj.transform.Find("Sprite1").gameObject.SetActive(false);
                    arrowObj.transform.Find("Sprite5").gameObject.SetActive(false);
                }
            }

            // Same centre-page rule as the refresh branch.
            if (clearedData != null)
                scrollViewCenterIndex = clearedData.stageGroup;
            else
                scrollViewCenterIndex = backgrounds.Count;
            
            if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().stageDatase.Count)
                scrollViewCenterIndex--;

            // ResetPosition followed by SetDragAmount puts the view on the centred page as a
            // fraction of the strip: page 2 of 3 backgrounds gives 2 / 2 = 1.0, the right end, and
            // page 0 gives 0.
            scrollView.ResetPosition();
            scrollView.SetDragAmount( (float)scrollViewCenterIndex / (backgrounds.Count - 1), 0.0f, false);

            // Pre is hidden on the first page and Next at or beyond GetMaxStageGroupIndex; neither
            // button is shown here, so each otherwise keeps the state it already had.
            if (scrollViewCenterIndex <= 0 && gameObject.transform.Find("Select/Pre").gameObject.activeInHierarchy)
                gameObject.transform.Find("Select/Pre").gameObject.SetActive(false);
            if (scrollViewCenterIndex >= GameDataBase.GetInstance().GetMaxStageGroupIndex() && gameObject.transform.Find("Select/Next").gameObject.activeInHierarchy)
                gameObject.transform.Find("Select/Next").gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Keeps only the backgrounds within four pages of the scroll position active. Example: scroll
    /// view x = -2000 gives 2000 / 720 = 2.77, truncated to 2, so backgrounds 0 to 6 stay on and
    /// later ones are turned off.
    /// </summary>
    public void CheckOnOffStageBG()
    {
        int backgroundCenterIndex = (int)(Mathf.Abs(scrollView.gameObject.transform.localPosition.x) / 720.0f);
        for (int i = 0; i < backgrounds.Count; i++)
        {
            if (i >= backgroundCenterIndex - 4 && i <= backgroundCenterIndex + 4)
                backgrounds[i].SetActive(true);
            else
                backgrounds[i].SetActive(false);
        }
    }

    /// <summary>
    /// Refuses while the spring target is right of -720, which means the first page, or while a
    /// previous move is still locked. Example: target -720 passes because -720 + 720 = 0 is not
    /// above 0, while target 0 returns.
    /// </summary>
    public void OnPrevStage()
    {
        if (scrollView.GetComponent<SpringPanel>().target.x + 720.0f > 0.0f || isGoPrev == true)
            return;

        StartCoroutine(GoPrev());
    }

    IEnumerator GoPrev()
    {
        isGoPrev = true;
        // Moves the spring target one page right in local x, which shows the previous page, and
        // enables the SpringPanel so it animates there.
        scrollView.GetComponent<SpringPanel>().target = new Vector3(scrollView.GetComponent<SpringPanel>().target.x + 720.0f, 0.0f, 0.0f);
        scrollView.GetComponent<SpringPanel>().enabled = true;

        // enableIndex = (720 - target.x) / 720 is the one-based page after the move: target 0
        // gives 1, target -1440 gives 3. Pre is hidden on page 1, and Next comes back while the
        // zero-based page is below GetMaxStageGroupIndex.
        int enableIndex = (int)(((scrollView.GetComponent<SpringPanel>().target.x - 720.0f) * -1.0f) / 720.0f);
        if (enableIndex <= 1 && gameObject.transform.Find("Select/Pre").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Pre").gameObject.SetActive(false);

        if (enableIndex - 1 < GameDataBase.GetInstance().GetMaxStageGroupIndex() && !gameObject.transform.Find("Select/Next").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Next").gameObject.SetActive(true);

        // The flag stays set for 0.5 s, covering the spring motion, before another Prev press is
        // accepted.
        yield return new WaitForSeconds(0.5f);
        isGoPrev = false;
    }

    public void OnNextStage()
    {
        // Same one-based page formula as GoPrev, read before moving; with a max group index of 2,
        // target -1440 gives 3, which is above 2, so no move starts, while target -720 gives 2 and
        // moves on.
        int enableIndex = (int)(((scrollView.GetComponent<SpringPanel>().target.x - 720.0f) * -1.0f) / 720.0f);
        if (enableIndex > GameDataBase.GetInstance().GetMaxStageGroupIndex() || isGoNext == true)
            return;

        StartCoroutine(GoNext());
    }

    IEnumerator GoNext()
    {
        isGoNext = true;
        // Moves the spring target one page left in local x, which shows the next page.
        scrollView.GetComponent<SpringPanel>().target = new Vector3(scrollView.GetComponent<SpringPanel>().target.x - 720.0f, 0.0f, 0.0f);
        scrollView.GetComponent<SpringPanel>().enabled = true;

        // Computed from the new target: Pre is shown whenever the result is 1 or more, and Next is
        // hidden once the one-based page exceeds GetMaxStageGroupIndex, meaning the zero-based
        // page has reached it.
        int enableIndex = (int)(((scrollView.GetComponent<SpringPanel>().target.x - 720.0f) * -1.0f) / 720.0f);
        if (enableIndex + 1 > 1 && !gameObject.transform.Find("Select/Pre").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Pre").gameObject.SetActive(true);

        if (enableIndex > GameDataBase.GetInstance().GetMaxStageGroupIndex() && gameObject.transform.Find("Select/Next").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Next").gameObject.SetActive(false);

        // Same 0.5 s lock as GoPrev, held by isGoNext instead.
        yield return new WaitForSeconds(0.5f);
        isGoNext = false;
    }

    /// <summary>
    /// Looks the stage up from the clicked point's name, which holds its stage index, and fills the
    /// info popup before showing it.
    /// </summary>
    public void OnSelectedStage(GameObject selectedObject)
    {
        selectedStageData = GameDataBase.GetInstance().stageDatase[int.Parse(selectedObject.name)];
        // Logs and leaves the popup untouched when the stored entry is null.
        if(selectedStageData == null)
        {
            Debug.LogError("not found stage. " + selectedObject.name);
            return;
        }
        
        // MedalType.Size hides the medal sprite; otherwise the enum name becomes the sprite name,
        // GoldRay shows only for Mark_GoldSkull, and WhiteRay shows for any medal whose numeric
        // value is at least 1.
        if(Common.mainUserInfo.currentMedalTypes[selectedStageData.index] == MedalType.Size)
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").gameObject.SetActive(false);
        else
        {
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").GetComponent<UISprite>().spriteName = Common.mainUserInfo.currentMedalTypes[selectedStageData.index].ToString();
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").gameObject.SetActive(true);
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite/GoldRay").gameObject.SetActive(Common.mainUserInfo.currentMedalTypes[selectedStageData.index] == MedalType.Mark_GoldSkull);
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite/WhiteRay").gameObject.SetActive((int)Common.mainUserInfo.currentMedalTypes[selectedStageData.index] >= 1);
        }
        
        // Stage indices are zero-based, so index 0 is titled STAGE 1.
        stageInfoPopup.transform.Find("TopBG/TitleBG/Label").GetComponent<UILabel>().text = "STAGE " + (selectedStageData.index + 1).ToString();
        // Scores and rewards numbered 2, 1 and 0 go to the Gold, Silver and Bronze rows; "#,#"
        // adds group separators, so 12345 becomes 12,345.
        stageInfoPopup.transform.Find("Grid/Gold/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score2.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Silver/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score1.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Bronze/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score0.ToString("#,#");

        // The prize labels are switched on before their text is set.
        stageInfoPopup.transform.Find("Grid/Gold/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Silver/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Bronze/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Gold/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold2.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Silver/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold1.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Bronze/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold0.ToString("#,#");

        UIHelper.ResetForwardTweener(stageInfoPopup, true);
        stageInfoPopup.SetActive(true);
    }

    /// <summary>
    /// Fills the same popup as OnSelectedStage, but for the player's current stage instead of a
    /// clicked one.
    /// </summary>
    public void OnQuickStartStage()
    {
        int stageIndex = 0;
        // When currentStageIndex equals the stage count, the last stage is used instead: with 30
        // stages, 30 becomes 29.
        if (GameDataBase.GetInstance().stageDatase.Count == Common.mainUserInfo.currentStageIndex)
            stageIndex = GameDataBase.GetInstance().stageDatase.Count - 1;
        else
            stageIndex = Common.mainUserInfo.currentStageIndex;

        selectedStageData = GameDataBase.GetInstance().stageDatase[stageIndex];
        if (selectedStageData == null)
        {
            Debug.LogError("not found stage. " + stageIndex);
            return;
        }

        // Same medal and label filling as in OnSelectedStage, so any change to the popup layout
        // has to be made in both places.
        if (Common.mainUserInfo.currentMedalTypes[selectedStageData.index] == MedalType.Size)
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").gameObject.SetActive(false);
        else
        {
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").GetComponent<UISprite>().spriteName = Common.mainUserInfo.currentMedalTypes[selectedStageData.index].ToString();
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite").gameObject.SetActive(true);
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite/GoldRay").gameObject.SetActive(Common.mainUserInfo.currentMedalTypes[selectedStageData.index] == MedalType.Mark_GoldSkull);
            stageInfoPopup.transform.Find("TopBG/LastMedalSprite/WhiteRay").gameObject.SetActive((int)Common.mainUserInfo.currentMedalTypes[selectedStageData.index] >= 1);
        }

        stageInfoPopup.transform.Find("TopBG/TitleBG/Label").GetComponent<UILabel>().text = "STAGE " + (selectedStageData.index + 1).ToString();
        stageInfoPopup.transform.Find("Grid/Gold/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score2.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Silver/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score1.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Bronze/ScoreLabel").GetComponent<UILabel>().text = selectedStageData.score0.ToString("#,#");

        stageInfoPopup.transform.Find("Grid/Gold/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Silver/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Bronze/PrizeLabel").gameObject.SetActive(true);
        stageInfoPopup.transform.Find("Grid/Gold/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold2.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Silver/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold1.ToString("#,#");
        stageInfoPopup.transform.Find("Grid/Bronze/PrizeLabel").GetComponent<UILabel>().text = selectedStageData.rewardGold0.ToString("#,#");

        UIHelper.ResetForwardTweener(stageInfoPopup, true);
        stageInfoPopup.SetActive(true);
    }

    /// <summary>
    /// Shows the lobby's loading panel at once and enters the stage after a 0.5 s delay, using
    /// selectedStageData as it stands at that point.
    /// </summary>
    public void OnStartStage()
    {
        MainLobbyController._instance.loadingTopPanel.SetActive(true);

        StartCoroutine(StartStage());
    }

    IEnumerator StartStage()
    {
        yield return new WaitForSeconds(0.5f);
        MainLobbyController._instance.OnEnterStage(selectedStageData);
    }

    public void OnCloseStageInfoPopup()
    {
        stageInfoPopup.SetActive(false);
    }

    /// <summary>
    /// Hides this view and initialises the lobby's battle view again.
    /// </summary>
    public void OnCloseStagePopup()
    {
        gameObject.SetActive(false);
        MainLobbyController._instance.battleViewContainer.Init();
    }

    /// <summary>
    /// Removes the subscription made in OnEnable.
    /// </summary>
    void OnDisable()
    {
        scrollView.onDragFinishedCustom -= OnDragFinishedCustom;
    }
    
    /// <summary>
    /// After a drag ends, sets Pre and Next from the one-based page of the spring target, combining
    /// the rules of GoPrev and GoNext. With a max group index of 2, target 0 (page 1) hides Pre and
    /// shows Next, and target -1440 (page 3) shows Pre and hides Next.
    /// </summary>
    public void OnDragFinishedCustom()
    {
        int enableIndex = (int)(((scrollView.GetComponent<SpringPanel>().target.x - 720.0f) * -1.0f) / 720.0f);
        if (enableIndex <= 1 && gameObject.transform.Find("Select/Pre").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Pre").gameObject.SetActive(false);

        if (enableIndex - 1 < GameDataBase.GetInstance().GetMaxStageGroupIndex() && !gameObject.transform.Find("Select/Next").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Next").gameObject.SetActive(true);
        
        if (enableIndex > 1 && !gameObject.transform.Find("Select/Pre").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Pre").gameObject.SetActive(true);

        if (enableIndex > GameDataBase.GetInstance().GetMaxStageGroupIndex() && gameObject.transform.Find("Select/Next").gameObject.activeInHierarchy)
            gameObject.transform.Find("Select/Next").gameObject.SetActive(false);
    }
}
