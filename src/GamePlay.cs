/*
 * Runs a grid puzzle in which a drag from a colored circle lays a chain of segments toward the
 * matching circle, then rebuilds the finished board as textured tiles with decorations. Touches
 * enter through GameUpdate, become cells via ScreenToGrid, and pass through touchDown, checkMove
 * and touchUp, which add, cut or regrow segments. Segments per color live in colorManager under
 * the color's RGB hex string, endpoints in circleIndex, and translucent copies of lines cut by
 * another color in colorAlphaManager until the finger lifts. loadPrameter must run before any
 * input, because the grid arrays and segment pool are created only there. circleArr, Lcolor and
 * mapLevel are read here but populated elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Abstract base. Derived classes supply level loading (onStarLoad), win handling (finish), extra
/// touch-up work (touchUpChild) and the callback run when decorations finish animating
/// (onFinishLoadItem).
/// </summary>
public abstract class GamePlay : MonoBehaviour {

    /// <summary>
    /// Found in Start by its scene path. It supplies the touch-indicator prefab, the bridge prefab,
    /// item templates, building groups and bridge sprites used below.
    /// </summary>
    public GeneralObject GenObj;
    /// <summary>
    /// Parent of every segment, fill, tile and decoration created here. loadMap destroys its
    /// descendants except the first six transforms returned.
    /// </summary>
    public GameObject gamescreen;
    /// <summary>
    /// gamescreen1 and gamescreen2 are only scaled, in Awake, when the screen is wide.
    /// </summary>
    public GameObject gamescreen1;
    public GameObject gamescreen2;
    /// <summary>
    /// Translucent circle that follows the finger while drawing. Its sprite color also records the
    /// last color touched, which GameUpdate reads to reopen a line that has just been finished.
    /// </summary>
    public GameObject circleTouch;
    /// <summary>
    /// The slider receives the raw segment count and textComplete the floored percentage, both
    /// written by checkComplete.
    /// </summary>
    public Slider sliderComplete;
    public Text textComplete;
    public Text textComplete1;
    /// <summary>
    /// Board width in board pixels. 1425 is five cells of 285, the base cell size that scale is
    /// measured against, so a 5x5 board has scale 1.
    /// </summary>
    public const float GRID_WIDTH = 1425;   
    /// <summary>
    /// Set by createLineColor whenever the gesture adds a segment. touchUp runs completion checks
    /// only when it is true, and GameUpdate reopens a finished line only while it is true.
    /// </summary>
    protected bool movebool;
    /// <summary>
    /// Counts color switches rather than gestures; see colorIndexForCalcMove.
    /// </summary>
    public int move;
    /// <summary>
    /// Grid cell at the head of the active line. Deltas are measured from it, and createLineColor,
    /// removeIndexKey and clearLinecolorFirstCir move it.
    /// </summary>
    private Vector2 lastPos;
    /// <summary>
    /// Offset in cells from lastPos to the finger. checkMove reads it and may zero it, so it is
    /// shared state and not a local.
    /// </summary>
    private Vector2 delta;

    //get matriX
    protected int m = 5;
    /// <summary>
    /// Cell width in board pixels, GridWith / m. For m = 7 this is about 203.6.
    /// </summary>
    protected float wO;
    /// <summary>
    /// Ratio of wO to the 285-pixel base cell; m = 7 gives about 0.714. Every sprite created here
    /// is scaled by it.
    /// </summary>
    public float scale;
    /// <summary>
    /// Vertical shift of the board centre, applied by every pixel/grid conversion. It starts at 0
    /// and nothing here changes it.
    /// </summary>
    private float deltaY = 0;

    public int mapCount;
    /// <summary>
    /// Circle per cell, or null. A non-null entry is an endpoint that lines must start or end on.
    /// </summary>
    protected Circle[,] circleArr;
    /// <summary>
    /// Bridge object per cell, or null. A bridge cell can carry one horizontal and one vertical
    /// segment, and a line may not turn on it.
    /// </summary>
    private GameObject[,] Bridge;
    /// <summary>
    /// Each cell's own pooled segment. Its active flag tells whether a non-bridge segment occupies
    /// the cell.
    /// </summary>
    private Circle_line[,] circle_lineArrGrid;
    /// <summary>
    /// Used in the completion denominator and as the number of endpoint entries checkfinsh
    /// requires.
    /// </summary>
    public int circleCount = 2;
    /// <summary>
    /// Solution data. lines[i] is a dash-separated list of cell numbers for the color Lcolor[i].
    /// </summary>
    public MapLevel mapLevel;
    /// <summary>
    /// Palette in solution order. Its index also keys line textures, decorations and the completion
    /// sound.
    /// </summary>
    protected List<Color> Lcolor;
    /// <summary>
    /// True from touch-down to touch-up on a line.
    /// </summary>
    public bool pauseTimer = false;
    /// <summary>
    /// While true, GameUpdate ignores input and the playing timer stops advancing.
    /// </summary>
    public bool pauseGame = false;

    /// <summary>
    /// Instance whose children are the special buildings; LoadItem picks one by BigIndex.
    /// </summary>
    private GameObject SpecialBuildingsPrefab;

    /// <summary>
    /// Seconds accumulated between StartPlayingTimer and EndPlayingTimer.
    /// </summary>
    private float playingTime;
    private bool startPlayingTimer = false;

    public float Timer { get; set; }


    public abstract void onStarLoad();
    public abstract void finish();
    public abstract void touchUpChild();
    /// <summary>
    /// Instance copy of GRID_WIDTH, used in all size and position maths.
    /// </summary>
    protected float GridWith = GRID_WIDTH;

    private void Awake()
    {
        // Width over height. 768x1024 gives 0.75 and takes the branch; 1080x1920 gives 0.5625 and
        // keeps board_scale at 1.
        var screenRadio = (float)Screen.width / (float)Screen.height;
        if (screenRadio > (0.7f))
        { //ipad
            // board_scale is also applied in ScreenToGrid, so the enlarged screens and the
            // touch-to-cell mapping stay aligned.
            board_scale = Const.IPAD_BOARD_SCALE;
            gamescreen1.GetComponent<RectTransform>().localScale = new Vector3(board_scale, board_scale, 1);
            gamescreen2.GetComponent<RectTransform>().localScale = new Vector3(board_scale, board_scale, 1);
        }

        // Default 5x5 sizing gives wO = 1425 / 5 = 285 and scale = 1. loadPrameter recomputes both
        // for the real board.
        wO = GridWith / m;
        scale =  wO / 285;
        Timer = 0;
    }
  
    private void Start()
    {       
        // GameObject.Find returns null when this exact path is missing, and GetComponent on that
        // null throws.
        GenObj = GameObject.Find("/Manager/GeneralObject").GetComponent<GeneralObject>();
        GenObj.loadOnStar();
        // A per-board copy of the indicator is parented to this object so it moves with the board.
        circleTouch = Instantiate(GenObj.circleTouch);
        circleTouch.transform.parent = transform;
        // The state stays UNLOAD until something sets RUNNING. touchUp's win check and
        // suggestLines act only while RUNNING.
        GameManager.instance.stateType = StateType.UNLOAD;
        // By this point GenObj and circleTouch are already assigned.
        onStarLoad();

        if (GameManager.instance.playMode != PlayMode.MULTIPLAY)
        {
            // The resource path is built from the pack name, so each pack needs a matching
            // Building_ prefab. Multiplayer always loads the fixed one below.
            SpecialBuildingsPrefab = (GameObject)Instantiate(Resources.Load("SpecialBuilding/Building_" + GameManager.instance.packName));
            
        }
        else
        {
            SpecialBuildingsPrefab = (GameObject)Instantiate(Resources.Load("SpecialBuilding/Building_Hanoi"));

        }

        // Slot 2 of GenObj.Item holds the water decorations whose children LoadItem picks by
        // index; the Kid pack loads its own set.
        if (GameManager.instance.packName == "Kid")
        {
            GenObj.Item[2] = (GameObject)Instantiate(Resources.Load("Item_water_kid"));
        }
        else
        {
            GenObj.Item[2] = (GameObject)Instantiate(Resources.Load("Item_water"));
        }
    }



    /// <summary>
    /// Resets the counter, so each StartPlayingTimer begins timing from zero.
    /// </summary>
    public void StartPlayingTimer()
    {
        MyDebug.LogI("StartPlayingTimer");
        startPlayingTimer = true;
        playingTime = 0;
    }
    /// <summary>
    /// Stops accumulation and returns the seconds counted. The value stays until the next
    /// StartPlayingTimer resets it.
    /// </summary>
    public float EndPlayingTimer()
    {
        MyDebug.LogI("EndPlayingTimer:"+playingTime);
        startPlayingTimer = false;
        return playingTime;
    }

    /// <summary>
    /// Only GameUpdate calls this, after its pauseGame check, so paused frames add no time.
    /// </summary>
    public void UpdatePlayingTimer()
    {
        if (startPlayingTimer)
        {
            playingTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Per-frame touch handler for derived classes to call; only the first touch is read. Began
    /// starts or resumes a line, Moved extends, retracts or cuts lines one cell at a time, and
    /// Ended commits the gesture in touchUp.
    /// </summary>
    protected void GameUpdate()
    {

        if (pauseGame)
        {
            return;
        }

        UpdatePlayingTimer();
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // After ScreenToWorldPoint and ScreenToGrid the result is a cell index that may
                // lie off the board, so every use is guarded by inGrid.
                Vector2 p = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                Vector2 vec = ScreenToGrid(p.x, p.y);
                if (inGrid(vec))
                {
                    // Touches on empty cells leave colorIndex black, so the Moved branch ignores
                    // the rest of that gesture.
                    touchDown(vec, p);
                    // Cleared so that a gesture which adds no segment is skipped by touchUp's
                    // completion logic.
                    movebool = false;
                    pauseTimer = true;
                }

            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {

                Vector2 p = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                Vector2 vec = ScreenToGrid(p.x, p.y);
                // The indicator follows the finger even when the cell does not change.
                circleTouch.transform.position = p;
                // Measured in cells, not pixels: a head at (1,1) with the finger at (1,4) gives
                // (0,3).
                delta = vec - lastPos;
                //move in grid
                if (inGrid(vec) && colorIndex != Color.black)
                {
                    // Straight jump of two or more cells along one axis: one component is zero and
                    // the move is not a single step. This happens when the finger moves fast
                    // between frames.
                    if (Mathf.Abs(delta.x) != Mathf.Abs(delta.y) && (delta.x == 0 || delta.y == 0) && !isMoveGrid(delta))
                    {
                        // The original distances are saved before delta is reduced to a unit step,
                        // so the loops below still run once per skipped cell.
                        int x = (int)delta.x;
                        int y = (int)delta.y;
                        // Landing on a segment of the active color cuts the line back to it
                        // instead of stepping.
                        if (circle_lineArrGrid[(int)vec.x, (int)vec.y].active)
                        {
                            // Colors are compared through their RGB hex strings, so alpha
                            // differences never separate two keys.
                            string key = circle_lineArrGrid[(int)vec.x, (int)vec.y].color.ToHexStringRGB();
                            if (key == colorIndex.ToHexStringRGB()) {
                                removeIndexKey(key, (int)vec.x, (int)vec.y);
                            }
                        }
                        else if (delta.x == 0)
                        {
                            delta.x = 0;
                            // Unit step toward the finger. With delta (0,3) it becomes (0,1) and
                            // the loop tries (1,2), (1,3) and (1,4), stopping at the first cell
                            // checkMove refuses.
                            delta.y = (int)(delta.y / Mathf.Abs(delta.y));
                            vec = lastPos + delta;
                            for (int i = 0; i < Mathf.Abs(y); i++)
                            {
                                if (checkMove(vec))
                                {
                                    vec += delta;
                                }
                                else { break; }
                            }
                        }
                        else if (delta.y == 0)
                        {
                            // Horizontal version: delta (-2,0) becomes (-1,0), and the loop tries
                            // two cells to the left of the head.
                            delta.x = (int)(delta.x / Mathf.Abs(delta.x));
                            delta.y = 0;
                            vec = lastPos + delta;
                            for (int i = 0; i < Mathf.Abs(x); i++)
                            {
                                if (checkMove(vec))
                                {
                                    vec += delta;
                                }
                                else { break; }
                            }
                        }
                    }
                    else if (delta.x != 0 && delta.y != 0)
                    {
                       //reset color
                        if (circle_lineArrGrid[(int)vec.x, (int)vec.y].active)
                        {
                            // Diagonal jump. A same-colored segment under the finger is cut back
                            // to; otherwise the move is split into one horizontal and one vertical
                            // unit step.
                            string key = circle_lineArrGrid[(int)vec.x, (int)vec.y].color.ToHexStringRGB();
                            if (key == colorIndex.ToHexStringRGB()) {
                                removeIndexKey(key, (int)vec.x, (int)vec.y);                         
                            }
                        }
                        else {
                            // vectorTmp is shared scratch. The -1 values are overwritten at once
                            // by lastPos + delta.
                            vectorTmp.x = -1;
                            vectorTmp.y = -1;
                            Vector2 vecTmp = vectorTmp;
                            Vector2 deltaTmp = delta;
                            delta.x = (int)(deltaTmp.x / Mathf.Abs(deltaTmp.x));
                            delta.y = 0;
                            // The horizontal step is tried first. If checkMove accepts it,
                            // createLineColor has moved lastPos, so the vertical step starts from
                            // the new head: head (1,1) with finger (2,2) tries (2,1) then (2,2),
                            // and if (2,1) is refused it tries (1,2).
                            vecTmp = lastPos + delta;
                            // Diagonal steps only try cells without a circle, so a diagonal move
                            // cannot complete a line.
                            if (inGrid(vecTmp) && circleArr[(int)vecTmp.x, (int)vecTmp.y] == null) {
                                checkMove(vecTmp);
                            }
                            delta.x = 0;
                            delta.y = (int)(deltaTmp.y / Mathf.Abs(deltaTmp.y));
                            vecTmp = lastPos + delta;
                            if (inGrid(vecTmp) && circleArr[(int)vecTmp.x, (int)vecTmp.y] == null) {
                                checkMove(vecTmp);
                            }                                                     
                        }
                    }
                    else if (isMoveGrid(delta))
                    {
                        // Ordinary single-cell move.
                        checkMove(vec);
                    }
                    else if (circle_lineArrGrid[(int)vec.x, (int)vec.y].active) {
                        if (delta.x != 0 || delta.y != 0)
                        {
                            int x_1 = (int)vec.x;
                            int y_1 = (int)vec.y;
                            string key = circle_lineArrGrid[x_1, y_1].color.ToHexStringRGB();
                            if (key == colorIndex.ToHexStringRGB())
                            {
                                removeIndexKey(key, x_1, y_1);
                            }
                        }
                    
                    }
                }
                //move out grid
                else if (inGrid(vec) && colorIndex == Color.black && movebool==true)
                {
                    // Drawing has stopped: colorIndex turned black when the line reached its
                    // matching circle during this gesture. Sliding back onto an occupied,
                    // circle-free cell of the same color reopens that line from there.
                    if (circle_lineArrGrid[(int)vec.x, (int)vec.y].active && circleArr[(int)vec.x, (int)vec.y] == null)
                    {
                        Color color = circleTouch.GetComponent<SpriteRenderer>().color;
                        // The indicator's alpha (0.65 or 0.75) is raised to 1 so it can equal the
                        // opaque segment color.
                        color.a = 1;
                        if (circle_lineArrGrid[(int)vec.x, (int)vec.y].color == color)
                        {
                            removeIndexKey(circle_lineArrGrid[(int)vec.x, (int)vec.y].color.ToHexStringRGB(), (int)vec.x, (int)vec.y);
                            // Restoring colorIndex resumes drawing from the retracted cell.
                            colorIndex = color;
                        }
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Finger lifted: touchUp commits the gesture and the timer resumes.
                touchUp();
                pauseTimer = false;

            }
        }

    }
    /// <summary>
    /// Moves the indicator to the finger. It is shown only over a circle of the active color or
    /// over an occupied segment cell, and hidden over other circles, empty cells or off the board.
    /// enabled is written only when it changes.
    /// </summary>
    private void drawCircleTouch(Vector2 vec, Vector2 posistion) {
        if(circleTouch != null)
        {
            circleTouch.transform.position = posistion;
            if (inGrid(vec))
            {
                if (circleArr[(int)vec.x, (int)vec.y] != null)
                {
                    //circle
                    if (circleArr[(int)vec.x, (int)vec.y].color == colorIndex)
                    {
                        if (!circleTouch.GetComponent<SpriteRenderer>().enabled)
                        {
                            circleTouch.GetComponent<SpriteRenderer>().enabled = true;
                        }

                    }
                    else
                    {
                        if (circleTouch.GetComponent<SpriteRenderer>().enabled)
                        {
                            circleTouch.GetComponent<SpriteRenderer>().enabled = false;
                        }

                    }
                }
                else if (circle_lineArrGrid[(int)vec.x, (int)vec.y].active == false)
                {

                    if (circleTouch.GetComponent<SpriteRenderer>().enabled == true)
                    {
                        circleTouch.GetComponent<SpriteRenderer>().enabled = false;
                    }

                }
                else if (circleTouch.GetComponent<SpriteRenderer>().enabled == false)
                {
                    circleTouch.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
            else
            {
                if (circleTouch.GetComponent<SpriteRenderer>().enabled == true)
                {
                    circleTouch.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }
        
    }
    /// <summary>
    /// Color being drawn, or black when no line is active. Every check treats black as "not
    /// drawing".
    /// </summary>
    protected Color colorIndex = Color.black;
    /// <summary>
    /// Last color acted on. move grows only when this changes, so repeated gestures on the same
    /// color count as one move.
    /// </summary>
    protected Color colorIndexForCalcMove = Color.black;
    /// <summary>
    /// Color passed to the latest createLineColor call. touchUp uses it to pick which line gets the
    /// connection effects and fills.
    /// </summary>
    private Color colorIndexLine = Color.black;

    /// <summary>
    /// Tiles on bridge cells, keyed by grid cell. After transformLineTextTure, one hidden tile per
    /// cell remains and is reused as the bridge sprite; loadPrameter restores its children.
    /// </summary>
    private Dictionary<Vector2, List<Line_texture>> textureOnBridge = new Dictionary<Vector2, List<Line_texture>>();
    /// <summary>
    /// Endpoints per color key. [0] is the circle the line starts from and [1], when present, the
    /// matching circle it reached; Count == 2 means connected.
    /// </summary>
    private Dictionary<string, List<Circle>> circleIndex = new Dictionary<string, List<Circle>>();
    /// <summary>
    /// Segments per color key in drawing order. The last element is the head, and retracting
    /// removes from the tail.
    /// </summary>
    private Dictionary<string, List<GameObject>> colorManager = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Translucent snapshots of lines another color has cut during the current gesture. They regrow
    /// those lines if the cutting line retreats, and UnactiveAlphaColor discards them on touch-up.
    /// </summary>
    private Dictionary<string, List<GameObject>> colorAlphaManager = new Dictionary<string, List<GameObject>>();
    void touchUp()
    {
        // stop timer
        pauseTimer = false;
        if (movebool)
        {
            // Key of the last line drawn in this gesture; only that line can trigger the
            // connection effects below.
            string keyLine = colorIndexLine.ToHexStringRGB();
            // corlorAlpha
            UnactiveAlphaColor();

            touchUpChild();
            movebool = false;
            if (GameManager.instance.stateType == StateType.RUNNING)
            {
                // Win check, made only while running: at least circleCount endpoint lists exist
                // and the floored coverage reaches 100%.
                if (checkfinsh() && checkComplete())
                {
                    finish();
                }
            }

            // Effects run whenever this line now has both endpoints, even if finish() was just
            // called. The circle animation is skipped if the state became COMPLETE.
            if (circleIndex.ContainsKey(keyLine) && circleIndex[keyLine].Count == 2)
            {
                // The sound is chosen by the color's position in Lcolor.
                SoundManager.instance.soundFinishLine(Lcolor.IndexOf(colorIndexLine));

                if(GameManager.instance.stateType !=StateType.COMPLETE)
                {
                    circleIndex[keyLine][0].LoadanimationCompleLine();
                    circleIndex[keyLine][1].LoadanimationCompleLine();
                }
                // A fill tile goes on each segment's cell, plus one extra on the starting circle's
                // cell before the first segment.
                for (int i = 0; i < colorManager[keyLine].Count; i++)
                {
                    Circle_line cl = colorManager[keyLine][i].GetComponent<Circle_line>();
                    fill f = fillPrefab.instans.getFillPf();
                    f.setActive(true, cl.color, scale, cl.position, gamescreen.transform, cl.grid);

                    if (i == 0)
                    {
                        // 285 * scale equals wO, so this steps one cell back along the first
                        // segment's Delta. On 5x5, a first segment at pixel (0,0) with Delta (1,0)
                        // gives (-285,0), which is grid (1,2).
                        vectorTmp.x = cl.position.x - cl.Delta.x * 285 * scale;
                        vectorTmp.y = cl.position.y - cl.Delta.y * 285 * scale;
                        Vector2 firstposition = vectorTmp;
                        Vector2 gridforfirstpostion = PixelToGrid(cl.position.x, cl.position.y) - cl.Delta;
                        f = fillPrefab.instans.getFillPf();
                        f.setActive(true, cl.color, scale, firstposition, gamescreen.transform, gridforfirstpostion);
                    }
                }
                // The fills for this color are then scanned for 2x2 blocks.
                CheckAndFillRed2x2Square(fillPrefab.instans.Dfill[keyLine]);
            }


        }
        // Every touch-up stops drawing and hides the indicator, whether or not a segment was
        // added.
        colorIndex = Color.black;
        if (circleTouch != null && circleTouch.GetComponent<SpriteRenderer>().enabled)
        {
            circleTouch.GetComponent<SpriteRenderer>().enabled = false;

        }

    }

    /// <summary>
    /// Hides all fill tiles of a color and empties its list. A color with no fill entry is left
    /// alone.
    /// </summary>
    void removeFillLine(string key)
    {
        if (fillPrefab.instans.Dfill.ContainsKey(key))
        {
            for (int i = 0; i < fillPrefab.instans.Dfill[key].Count; i++)
            {
                fillPrefab.instans.Dfill[key][i].setActive(false);
            }
            fillPrefab.instans.Dfill[key].Clear();
        }
    }

    /// <summary>
    /// Starts a gesture on the touched cell. A circle restarts its color's line from scratch; an
    /// occupied segment cell keeps the line up to that cell and continues from it; an empty cell
    /// does nothing and leaves colorIndex black.
    /// </summary>
    void touchDown(Vector2 vec, Vector2 p)
    {
        int x = (int)vec.x;
        int y = (int)vec.y;
        if (circleArr[x, y] != null)
        {
            pauseTimer = true;
            string key = circleArr[x, y].color.ToHexStringRGB();

            // Touching a circle erases that color's existing line and fills and refreshes the
            // percentage.
            if (colorManager.ContainsKey(key))
            {
                for (int i = 0; i < colorManager[key].Count; i++)
                {
                    colorManager[key][i].GetComponent<Circle_line>().setActive(false);
                }
                colorManager[key].Clear();
                checkComplete();

                removeFillLine(key);

            }

            // The head is placed on the circle, so the first drag step is measured from it.
            lastPos = vec;

            // Counts a move only when the color differs from the previous one acted on.
            if (colorIndexForCalcMove != circleArr[x, y].color)
            {
                colorIndexForCalcMove = circleArr[x, y].color;
                move++;
            }
            colorIndex = circleArr[x, y].color;
            if (!circleIndex.ContainsKey(key))
            {
                circleIndex.Add(key, new List<Circle>());
            }

            // The endpoint list restarts with only this circle as [0], so either circle of a pair
            // can become the start.
            circleIndex[key].Clear();
            circleIndex[key].Add(circleArr[x, y]);
            if (colorIndex == Color.black)
            {
                return;
            }
            //----draw circle
            circleTouch.GetComponent<SpriteRenderer>().color = new Color(colorIndex.r, colorIndex.g, colorIndex.b, 0.65f);
            // The indicator takes the line color at 0.65 alpha and jumps to the finger.
            circleTouch.transform.position = p;
            circleTouch.GetComponent<SpriteRenderer>().enabled = true;

        }
        else if (circle_lineArrGrid[x, y].active == true)
        {
            pauseTimer = true;

            string key = circle_lineArrGrid[x, y].color.ToHexStringRGB();
            // removeIndexKey drops the line's second endpoint, trims the segments after this cell
            // and sets lastPos here, so drawing resumes from the middle of the line.
            removeIndexKey(key, x, y);
            removeFillLine(key);
            // Same move rule as for circles.
            if (colorIndexForCalcMove != circle_lineArrGrid[x, y].color)
            {
                colorIndexForCalcMove = circle_lineArrGrid[x, y].color;
                move++;
            }
            colorIndex = circle_lineArrGrid[x, y].color;
            if (colorIndex == Color.black)
            {
                return;
            }
            //----draw circle
            circleTouch.GetComponent<SpriteRenderer>().color = new Color(colorIndex.r, colorIndex.g, colorIndex.b, 0.75f);
            circleTouch.transform.position = p;
            circleTouch.GetComponent<SpriteRenderer>().enabled = true;


        }


    }
    /// <summary>
    /// Tries to extend the active line by one cell into vec and returns whether a stepping loop may
    /// continue; false stops at a circle. Depending on the target it adds a segment, cuts another
    /// color, retracts this color, or clears the line when its start circle is re-entered. A true
    /// result does not guarantee a segment was added.
    /// </summary>
    bool checkMove(Vector2 vec)
    {
        int x = (int)vec.x;
        int y = (int)vec.y;
        // A line on a bridge must go straight. A horizontal step after a vertical segment, or the
        // reverse, zeroes the shared delta: the step is ignored, and the caller's loop stops
        // advancing because it adds delta.
        if (Bridge[(int)lastPos.x, (int)lastPos.y] != null)
        {
            string key = colorIndex.ToHexStringRGB();
            if(colorManager[key].Count > 0)
            {
                Circle_line CL = colorManager[key][colorManager[key].Count - 1].GetComponent<Circle_line>();
                if (CL.Vertical && delta.y == 0)
                {
                    delta = Vector2.zero;
                }
                else if (!CL.Vertical && delta.x == 0)
                {
                    delta = Vector2.zero;
                }
            }
            else
            {
                MyDebug.LogE("null line color");
            }
       
        }
        // Only single orthogonal steps change anything.
        if (isMoveGrid(delta))
        {
            // The target has no non-bridge segment, a line is being drawn, and the target is not
            // the circle the line started from.
            if (circle_lineArrGrid[x, y].active == false && colorIndex != Color.black && circleIndex[colorIndex.ToHexStringRGB()][0] != circleArr[x, y])
            {
                if (circleArr[x, y] == null)
                {
                    // On a bridge cell the cell's own segment stays inactive, so the color's list
                    // is searched instead. The same axis means the line doubled back over the
                    // bridge and is cut to it; the other axis is a crossing and gets a second
                    // segment.
                    Circle_line foundCircle_line = getLineColorInGrid(colorIndex.ToHexStringRGB(), vec);
                    if (foundCircle_line != null)
                    {
                        if (Mathf.Abs(foundCircle_line.Delta.x) == Mathf.Abs(delta.x))
                        {
                            removeIndexKey(colorIndex.ToHexStringRGB(), x, y);
                        }
                        else
                        {
                            createLineColor(x, y, delta, colorIndex);
                        }

                    }
                    else
                    {
                        // Another color running along the same axis on this bridge is cut here,
                        // with ghosts kept, before this line takes the cell.
                        Circle_line foundDiffCircle_line = getLineDiffColorOnBridge(colorIndex.ToHexStringRGB(), vec, delta);
                        if (foundDiffCircle_line != null)
                        {                          
                            removeIndexKeyDiffColor(foundDiffCircle_line.color.ToHexStringRGB(), x, y);
                            
                        }
                        createLineColor(x, y, delta, colorIndex);
                    }

                }
                else
                {
                    // Reaching the matching circle adds the final segment, records it as endpoint
                    // [1] and sets colorIndex black. That ends drawing for the rest of the
                    // gesture, and false stops any stepping loop.
                    if (circleArr[x, y].color == colorIndex)
                    {
                        createLineColor(x, y, delta, colorIndex);
                        if (circleArr[x, y] != circleIndex[colorIndex.ToHexStringRGB()][0] && circleArr[x, y] != null)
                        {
                            circleIndex[colorIndex.ToHexStringRGB()].Add(circleArr[x, y]);
                            colorIndex = Color.black;
                        }
                        return false;
                    }
                    else
                    {
                        // Another color's circle blocks the move.
                        return false;
                    }
                }
            }
            //change
            else if (circle_lineArrGrid[x, y].active == true && circle_lineArrGrid[x, y].color != colorIndex && circleArr[x, y] == null)
            {
                // Another color occupies the cell. That line is cut here after being snapshotted
                // as ghosts, and this color takes the cell.
                string keyOld = circle_lineArrGrid[x, y].color.ToHexStringRGB();
                removeIndexKeyDiffColor(keyOld, x, y);
                createLineColor(x, y, delta, colorIndex);
            }

            else if (circle_lineArrGrid[x, y].active == true && circle_lineArrGrid[x, y].color == colorIndex)
            {
                // Moving onto the color's own segment retracts the line to it and drops the
                // connection.
                string key = circle_lineArrGrid[x, y].color.ToHexStringRGB();
                if (circleIndex[key].Count == 2)
                {
                    circleIndex[key].RemoveAt(1);
                }
                removeIndexKey(key, x, y);
            }
            //=========com to circle

            else if (circleArr[x, y] != null)
            {

                // Only the start circle of the active color is handled here. Other circles simply
                // stop the step.
                if (circleArr[x, y].color == colorIndex)
                {
                    string key = circleArr[x, y].color.ToHexStringRGB();
                    // Re-entering the starting circle erases the whole line and puts the head back
                    // on the circle.
                    if (circleArr[x, y] == circleIndex[key][0])
                    {
                        if (circleIndex[key].Count == 2)
                        {
                            circleIndex[key].RemoveAt(1);
                        }
                        clearLinecolorFirstCir(key, vec);
                    }

                }
                return false;
            }

        }


        // The cell was taken or retraced, or the step was ignored, so a stepping loop continues.
        return true;
    }



    /// <summary>
    /// Cuts color key back so that the segment at (x,y) becomes the head, then regrows ghosts of
    /// other colors into the freed cells. lastPos moves to (x,y) even when the color has no segment
    /// list.
    /// </summary>
    void removeIndexKey(string key, int x, int y)
    {
        if (colorManager.ContainsKey(key))
        {
            // Any cut disconnects the line, so endpoint [1] is dropped.
            if (circleIndex[key].Count == 2) circleIndex[key].RemoveAt(1);

            Circle_line foundCircle_line = getLineColorInGrid(key, SetVectorTmp(x, y));
            int index = colorManager[key].IndexOf(foundCircle_line.gameObject);
            int count = 0;
            // With segments on cells A, B, C, D and a cut at B (index 1), C and D are deactivated
            // here and count becomes 2.
            for (int i = index + 1; i < colorManager[key].Count; i++)
            {
                count++;
                colorManager[key][i].GetComponent<Circle_line>().setActive(false);

                
            }
            // Each RemoveAt(index + 1) shifts the next segment down, so count removals clear the
            // whole tail.
            for (int i = 0; i < count; i++) colorManager[key].RemoveAt(index + 1);
            //back linecolor if onExits
            returnLinecolor();

            checkComplete();

        }
        lastPos.x = x;
        lastPos.y = y;

    }

    /// <summary>
    /// Cuts another color's line where the active line crosses it. Unlike removeIndexKey, the
    /// segment at (x,y) is removed as well.
    /// </summary>
    void removeIndexKeyDiffColor(string key, int x, int y)
    {
        if (colorManager.ContainsKey(key))
        {
            Circle_line foundCircle_line = getLineColorInGrid(key, SetVectorTmp(x, y));
            int index = colorManager[key].IndexOf(foundCircle_line.gameObject);
            if(colorAlphaManager.ContainsKey(key) == false)
            {
                colorAlphaManager.Add(key, new List<GameObject>());
            }
            
            // Only the first cut in a gesture takes the snapshot, so the ghosts keep the line as
            // it was before any cutting.
            if (colorAlphaManager[key].Count == 0)
            {
                for (int i = 0; i < colorManager[key].Count; i++)
                {
                    Color color = colorManager[key][i].GetComponent<SpriteRenderer>().color;
                    Circle_line cl = colorManager[key][i].GetComponent<Circle_line>();
                    Vector2 grid = PixelToGrid(cl.position.x, cl.position.y);                    
                    createLineColorAlpha((int)grid.x, (int)grid.y, cl.Delta, color);
                }
            }
            int count = 0;
            for (int i = index; i < colorManager[key].Count; i++)
            {
                count++;
                colorManager[key][i].GetComponent<Circle_line>().setActive(false);
            }

            // Removing at the same index repeatedly takes the cut segment and everything after it.
            for (int i = 0; i < count; i++) colorManager[key].RemoveAt(index);
            
            if (index > 0)
            {
                // The segment now at the end gets its fourth child sprite re-enabled.
                colorManager[key][index - 1].transform.GetChild(3).GetComponent<SpriteRenderer>().enabled = true;
            }
            
            checkComplete();
        }
    }

    /// <summary>
    /// For every color with ghosts, recreates real segments from the ghost copies, starting just
    /// past the line's current length. It stops at the first ghost whose cell is occupied again: a
    /// line of six cut to three regrows ghosts 3, 4, 5 in order, so only a continuous run is
    /// restored.
    /// </summary>
    void returnLinecolor()
    { /// for go back 
        for (int i = 0; i < Lcolor.Count; i++)
        {
            string key = Lcolor[i].ToHexStringRGB();
            if ( colorAlphaManager.ContainsKey(key) == false )
                continue;

            int LineNoAlpha = colorManager[key].Count;
            
            for (int j = LineNoAlpha; j < colorAlphaManager[key].Count; j++)
            {
                Color color = colorAlphaManager[key][j].GetComponent<SpriteRenderer>().color;
                color.a = 1;
                Circle_line cl = colorAlphaManager[key][j].GetComponent<Circle_line>();
                Vector2 grid = PixelToGrid(cl.position.x, cl.position.y);
                // Bridge cells leave the cell's own segment inactive, so they never stop
                // restoration.
                if (!circle_lineArrGrid[(int)grid.x, (int)grid.y].active) {
                    createLineColorAgain((int)grid.x, (int)grid.y, cl.Delta, color);
                }
                else break;
            }
        }
    }
    /// <summary>
    /// Runs on touch-up to make cuts final. For each color with ghosts it settles whether the line
    /// is still connected, then deactivates and clears the ghosts.
    /// </summary>
    void UnactiveAlphaColor()
    {
        for (int i = 0; i < Lcolor.Count; i++)
        {
            string key = Lcolor[i].ToHexStringRGB();
            if ( colorAlphaManager.ContainsKey(key) == false )
                continue;
            
            // A line cut back to nothing loses its endpoints and fills.
            if (colorManager[key].Count == 0 && colorAlphaManager[key].Count > 0)
            {
                circleIndex[key].Clear();
                removeFillLine(key);
                
            }
            else if (colorAlphaManager[key].Count > 0)
            {
                // If the head is not on a circle, the line lost its far end. Endpoint [1] is
                // dropped, and with fewer than two endpoints the fill is removed.
                Vector2 position = colorManager[key][colorManager[key].Count - 1].GetComponent<Circle_line>().position;
                Vector2 grid = PixelToGrid(position.x, position.y);
                if (circleArr[(int)grid.x, (int)grid.y] == null && circleIndex[key].Count == 2)
                {
                    circleIndex[key].RemoveAt(1);
                }
                if (circleIndex[key].Count < 2)
                {
                    removeFillLine(key);
                }
            }

            for (int j = 0; j < colorAlphaManager[key].Count; j++)
            {

                // Ghost segments are deactivated here, not destroyed.
                colorAlphaManager[key][j].GetComponent<Circle_line>().setActive(false);
                
            }
            colorAlphaManager[key].Clear();



        }
    }
    /// <summary>
    /// Erases every segment and the endpoints of the color at (x,y), regrows other colors' ghosts
    /// and updates the percentage. The cell's color must exist in both dictionaries.
    /// </summary>
    void clearlinecolor(int x, int y)
    {/// for first
        string key = circle_lineArrGrid[x, y].color.ToHexStringRGB();
        circleIndex[key].Clear();
        for (int i = 0; i < colorManager[key].Count; i++)
        {
            colorManager[key][i].GetComponent<Circle_line>().setActive(false);
        }
        colorManager[key].Clear();
        returnLinecolor();
        checkComplete();
    }

    /// <summary>
    /// Erases all segments of key and puts the head back on vec. Endpoints are left to the caller,
    /// which has already dropped [1].
    /// </summary>
    void clearLinecolorFirstCir(string key, Vector2 vec)
    {
        for (int i = 0; i < colorManager[key].Count; i++)
        {
            colorManager[key][i].GetComponent<Circle_line>().setActive(false);
        }
        lastPos = vec;
        colorManager[key].Clear();
        returnLinecolor();
        checkComplete();
    }

    /// <summary>
    /// Linear search for a segment of this color at a cell. The key must already exist in
    /// colorManager.
    /// </summary>
    bool checkArrayLineContanVector(Vector2 vec, string key)
    {
        for(int i = 0;i < colorManager[key].Count; i++)
        {
            if(colorManager[key][i].GetComponent<Circle_line>().grid == vec)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets all drawing state for a new board of side matrix. It must run before touch handling,
    /// because the grid arrays and pool exist only after this.
    /// </summary>
    public void loadPrameter(int matrix)
    {
        // transformLineTextTure switched off the children of bridge tiles; they are switched back
        // on before the dictionary is cleared.
        foreach (var item in textureOnBridge)
        {
            if (item.Value.Count > 0)
            {
                for (int i = 0; i < item.Value[0].transform.childCount; i++)
                {
                    item.Value[0].transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
        textureOnBridge.Clear();
        colorIndex = Color.black;
        circleIndex.Clear();
        colorManager.Clear();
        colorAlphaManager.Clear();
        delta = Vector2.zero;
        lastPos = Vector2.zero;

        m = matrix;

        wO = GridWith / m;
        // GridWith / 5 is 285, so this matches Awake's formula. m = 6 gives wO 237.5 and scale
        // about 0.833.
        scale = wO / (GridWith / 5);
       circleArr = new Circle[m, m];
        circle_lineArrGrid = new Circle_line[m, m];
        Bridge = new GameObject[m, m];

        // The pool holds one segment per cell. Cell (i,j) takes entry i*m+j, so (2,3) on 5x5 takes
        // entry 13.
        LinePrefab.instans.PoolSystem(m * m);
        for (int i = 0; i < m; i++)
        {
            for (int j = 0; j < m; j++)
            {
                int number = i * m + j;

                circle_lineArrGrid[i, j] = LinePrefab.instans.LCircle_line[number];
            }
        }


    }

    /// <summary>
    /// Destroys every transform after the first six in the array. With GetComponentsInChildren, the
    /// first entry is the root itself.
    /// </summary>
    public void destroyOnFinish(Transform[] gameOj)
    {
        for (int i = 6; i < gameOj.Length; i++)
        {
            Destroy(gameOj[i].gameObject);
        }
    }
    void destroyGoj(Transform[] gameOj)
    {
        for (int i = 6; i < gameOj.Length; i++)
        {
            Destroy(gameOj[i].gameObject);
        }
    }
    /// <summary>
    /// Clears a board: hides the indicator and destroys gamescreen's descendants after the first
    /// six, including inactive ones because of the true argument.
    /// </summary>
    public void loadMap()
    {
        if (circleTouch != null && circleTouch.GetComponent<SpriteRenderer>().enabled)
        {
            circleTouch.GetComponent<SpriteRenderer>().enabled = false;

        }
        Transform[] gameOj = gamescreen.GetComponentsInChildren<Transform>(true);
        destroyGoj(gameOj);
    }


    /// <summary>
    /// Shifts board-pixel coordinates in 0..GridWith so the board centre becomes the origin, then
    /// adds deltaY.
    /// </summary>
    protected Vector2 transformToMid(float x, float y)
    {
        vectorTmp.x = x - GridWith / 2;
        vectorTmp.y = y - GridWith / 2 + deltaY;
        return vectorTmp;
    }

    /// <summary>
    /// Cell centre. On 5x5, column 0 gives 142.5 - 712.5 = -570 and column 2 gives 0. The shared
    /// vectorTmp is returned by value.
    /// </summary>
    protected Vector2 MatrixToPixel(int x, int y)
    {
        float xtmp = wO * x + wO / 2;
        float ytmp = wO * y + wO / 2;
        return transformToMid(xtmp, ytmp);
    }

    private float board_scale = 1;

    /// <summary>
    /// Callers pass world coordinates. ratio maps the world x of the screen's right edge to 768 /
    /// board_scale board pixels: with that edge at world 5 and board_scale 1, ratio is 153.6, and
    /// world (0,0) lands on pixel (712.5,712.5), cell (2,2) on 5x5. Flooring makes points left of
    /// or below the board negative, which inGrid rejects.
    /// </summary>
    Vector2 ScreenToGrid(float x, float y)
    {

        var p = Camera.main;
        vectorTmp.x = Screen.width;
        vectorTmp.y = Screen.height;
        Vector2 XP = p.ScreenToWorldPoint(vectorTmp);
        float ratio = 768 / (XP.x*board_scale);
        x = x * ratio;
        y = y * ratio;
        vectorTmp.x = x + GridWith / 2;
        vectorTmp.y = y + GridWith / 2 - deltaY;
        Vector2 point = vectorTmp;
        vectorTmp.x = Mathf.FloorToInt(point.x / wO);
        vectorTmp.y = Mathf.FloorToInt(point.y / wO);
        return vectorTmp;
    }

    /// <summary>
    /// Inverse of MatrixToPixel for local board pixels. On 5x5, (-570,0) gives 142.5/285 and
    /// 712.5/285, floored to (0,2).
    /// </summary>
    public Vector2 PixelToGrid(float x, float y)
    {
        vectorTmp.x = x + GridWith / 2;
        vectorTmp.y = y + GridWith / 2 - deltaY;
        Vector2 point = vectorTmp;
        vectorTmp.x = Mathf.FloorToInt(point.x / wO);
        vectorTmp.y = Mathf.FloorToInt(point.y / wO);
        return vectorTmp;
    }

    /// <summary>
    /// Counts segments over all palette colors, showing the raw count on the slider and the floored
    /// percentage as text. The denominator is m*m - circleCount + bridgeCount: with m = 5,
    /// circleCount 5, no bridges and 15 segments it shows 75%. Returns true once the floored value
    /// reaches 100.
    /// </summary>
    bool checkComplete()
    {

        float count = 0f;
        for (int i = 0; i < Lcolor.Count; i++)
        {
            string key = Lcolor[i].ToHexStringRGB();

            if (colorManager.ContainsKey(key))
            {
                count += colorManager[key].Count;
            }

        }

        float compelete = count / (float)((m * m - circleCount) + GameManager.instance.bridgeCount) * 100;

        sliderComplete.value = count;
        string percent = Mathf.FloorToInt(compelete).ToString();
        textComplete.GetComponent<Text>().text = percent + "%";

        return Mathf.FloorToInt(compelete) >= 100;
    }

    /// <summary>
    /// Returns the first segment of this color at the cell, or null when there is none or the color
    /// is unknown.
    /// </summary>
    Circle_line getLineColorInGrid(string key, Vector2 grid)
    {
        if (colorManager.ContainsKey(key))
        {
            for (int i = 0; i < colorManager[key].Count; i++)
            {
                if ((colorManager[key][i].GetComponent<Circle_line>().grid).Equals(grid))
                {
                    return colorManager[key][i].GetComponent<Circle_line>();
                }

            }

        }
        return null;
    }
    /// <summary>
    /// Returns the first segment of any other color at the cell whose Delta has the same absolute x
    /// as delta, which is the same axis for unit steps; otherwise null.
    /// </summary>
    Circle_line getLineDiffColorOnBridge (string key,Vector2 grid, Vector2 delta)
    {

        foreach (var item in colorManager)
        {
            if (item.Key != key)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    Circle_line CL = colorManager[item.Key][i].GetComponent<Circle_line>();
                    if(CL.grid.Equals(grid) && Mathf.Abs(CL.Delta.x) == Mathf.Abs(delta.x))
                    {
                        return CL;
                    }
                }
            }
            
        }
        return null;
    }

    /// <summary>
    /// Accepts only 0..m-1 on both axes.
    /// </summary>
    bool inGrid(Vector2 vec)
    {
        if (vec.x <= m - 1 && vec.x >= 0 && vec.y <= m - 1 && vec.y >= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for exactly one orthogonal cell: (0,1) passes, while (1,1), (0,2) and (0,0) fail.
    /// </summary>
    bool isMoveGrid(Vector2 delta)
    {
        if (Mathf.Abs(Mathf.Abs(delta.x) + Mathf.Abs(delta.y)) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when at least circleCount color keys have an endpoint list; the lists' contents are not
    /// checked.
    /// </summary>
    bool checkfinsh()
    {
        if (circleIndex.Count < circleCount)
        {
            return false;
        }




        return true;
    }
    /// <summary>
    /// Mutable cell pair. ConvertIntToGrid writes the column into X and the row into Y.
    /// </summary>
    public class Grid
    {
        public int X, Y;
        public Grid(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
    /// <summary>
    /// Holds a color with a cell position.
    /// </summary>
    public class mangvongtron
    {
        public Color color;
        public int x;
        public int y;
        public mangvongtron(int x, int y, Color color)
        {
            this.color = color;
            this.x = x;
            this.y = y;
        }
    }
    /// <summary>
    /// ConvertIntToGrid(int) returns this same instance every time, so a caller must copy X and Y
    /// before the next call.
    /// </summary>
    Grid GridTmp = new Grid(0, 0);
    /// <summary>
    /// Cell numbers run row by row: on 5x5, 12 is (2,2) and 7 is (2,1).
    /// </summary>
    protected Grid ConvertIntToGrid(int i)
    {
        GridTmp.X = i % m;
        GridTmp.Y = i / m;
        return GridTmp;
    }
    /// <summary>
    /// Inverse of ConvertIntToGrid: (2,1) on 5x5 gives 7.
    /// </summary>
    int convertGridToInt(Vector2 vec)
    {
        return (int)(vec.y * m + vec.x);
    }
    /// <summary>
    /// Writes into the caller's Grid, so two conversions can be held at once, as suggestLines does.
    /// </summary>
    protected void ConvertIntToGrid(int i, ref Grid g)
    {
        g.X = i % m;
        g.Y = i / m;
    }
    /// <summary>
    /// Marks (x,y) as a bridge by storing the prefab instance, placed at the cell centre. Every
    /// null check on Bridge depends on this.
    /// </summary>
    protected void createBridge(int x, int y)
    {

        Bridge[x, y] = Instantiate(GenObj.bridgePrefab);
        Bridge[x, y].transform.parent = gamescreen.transform;
        Bridge[x, y].transform.localPosition = MatrixToPixel(x, y);
        Bridge[x, y].transform.localScale = new Vector2(scale, scale);
    }
    /// <summary>
    /// Appends a segment of colorIndexL at (x,y) entering with direction deltaL, makes it the head
    /// and updates the percentage. It also marks the gesture as having drawn and remembers the
    /// color for touchUp.
    /// </summary>
    GameObject createLineColor(int x, int y, Vector2 deltaL, Color colorIndexL)
    {
        movebool = true;
        colorIndexLine = colorIndexL;
        // Normally the cell's own pooled segment is reused, so a cell holds at most one.
        GameObject LCircle_line = circle_lineArrGrid[x, y].gameObject;

        LCircle_line.transform.parent = gamescreen.transform;
        //Bridge
        if (Bridge[x, y] != null)
        {
            // A bridge cell instead takes an extra segment from the pool and leaves its own
            // inactive, which lets a vertical and a horizontal line share it. Horizontal ones
            // light their third child sprite in the line color.
            LCircle_line = LinePrefab.instans.getLinePf().gameObject;
            LCircle_line.transform.parent = gamescreen.transform;
            if (Mathf.Abs(deltaL.x) == 1)
            {
                LCircle_line.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
                LCircle_line.transform.GetChild(2).GetComponent<SpriteRenderer>().color = colorIndexL;
            }
        }
        // lastPos is still the previous cell here, and a horizontal step off a bridge lights the
        // second child sprite. This must come before lastPos is overwritten below.
        if (Bridge[(int)lastPos.x, (int)lastPos.y] != null && Mathf.Abs(deltaL.x) == 1)
        {
            LCircle_line.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
            LCircle_line.transform.GetChild(1).GetComponent<SpriteRenderer>().color = colorIndexL;
        }
        Circle_line CL = LCircle_line.GetComponent<Circle_line>();
        CL.setScale(scale);
        CL.setColor(colorIndexL);
        string key = colorIndexL.ToHexStringRGB();
        if (!colorManager.ContainsKey(key))
        {
            colorManager.Add(key, new List<GameObject>());
        }
        Vector2 LastDelta = Vector2.zero;
        // The previous segment's Delta is passed to setPosition along with this one's; it is zero
        // for a line's first segment.
        if (colorManager[key].Count > 0)
        {
            LastDelta = colorManager[key][colorManager[key].Count - 1].GetComponent<Circle_line>().Delta;
        }
        CL.setPosition(MatrixToPixel(x, y), deltaL, wO, LastDelta);
        CL.setGrid(x, y);

        CL.setActive(true);
        lastPos.x = x;
        lastPos.y = y;
        colorManager[key].Add(LCircle_line);
        checkComplete();
        return LCircle_line;
    }
    /// <summary>
    /// Builds a translucent ghost segment (alpha 0.4) from the pool for colorAlphaManager; the
    /// caller must have created the list for this key. Sorting orders drop to 0, with children 1
    /// and 2 at 4, so ghosts sit low.
    /// </summary>
    GameObject createLineColorAlpha(int x, int y, Vector2 deltaL, Color colorIndexL)
    {
        Circle_line LCircle_line = LinePrefab.instans.getLinePf();
        GameObject Lcl = LCircle_line.gameObject;
        string key = colorIndexL.ToHexStringRGB();
        Color colorAlpha = colorIndexL;
        colorAlpha.a = 0.4f;
        if (Bridge[x, y] != null && Mathf.Abs(deltaL.x) == 1)
        {
            Lcl.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
            Lcl.transform.GetChild(2).GetComponent<SpriteRenderer>().color = colorAlpha;
        }
        // The previous ghost's cell, not lastPos, decides the bridge-exit sprite, because ghosts
        // are built in one batch.
        if (colorAlphaManager[key].Count > 0)
        {
            Vector2 position = colorAlphaManager[key][colorAlphaManager[key].Count - 1].GetComponent<Circle_line>().position;
            Vector2 grid = PixelToGrid(position.x, position.y);
            if (Bridge[(int)grid.x, (int)grid.y] != null && Mathf.Abs(deltaL.x) == 1)
            {
                Lcl.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                Lcl.transform.GetChild(1).GetComponent<SpriteRenderer>().color = colorAlpha;
            }

        }
        Lcl.transform.parent = gamescreen.transform;
        Lcl.GetComponent<SpriteRenderer>().sortingOrder = 0;
        Lcl.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 0;
        Lcl.transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = 4;
        Lcl.transform.GetChild(2).GetComponent<SpriteRenderer>().sortingOrder = 4;
        Lcl.transform.GetChild(3).GetComponent<SpriteRenderer>().sortingOrder = 0;
        LCircle_line.setScale(scale);
        LCircle_line.setColor(colorAlpha);
        Vector2 LastDelta = Vector2.zero;
        if (colorAlphaManager[key].Count > 0)
        {
            LastDelta = colorAlphaManager[key][colorAlphaManager[key].Count - 1].GetComponent<Circle_line>().Delta;
        }
        LCircle_line.setPosition(MatrixToPixel(x, y), deltaL, wO, LastDelta);
        LCircle_line.setGrid(x, y);
        LCircle_line.setActive(true);


        colorAlphaManager[key].Add(Lcl);

        return Lcl;
    }

    /// <summary>
    /// Restores a real segment from a ghost like createLineColor, but without touching movebool,
    /// colorIndexLine or lastPos. Regrowing another color therefore neither moves the active head
    /// nor counts as drawing.
    /// </summary>
    GameObject createLineColorAgain(int x, int y, Vector2 deltaL, Color colorIndexL)
    {
        GameObject LCircle_line = circle_lineArrGrid[x, y].gameObject;

        LCircle_line.transform.parent = gamescreen.transform;
        string key = colorIndexL.ToHexStringRGB();
        //Bridge
        if (Bridge[x, y] != null)
        {
            LCircle_line = LinePrefab.instans.getLinePf().gameObject;
            LCircle_line.transform.parent = gamescreen.transform;
            if (Mathf.Abs(deltaL.x) == 1)
            {
                LCircle_line.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
                LCircle_line.transform.GetChild(2).GetComponent<SpriteRenderer>().color = colorIndexL;
            }
        }
        if (colorManager[key].Count > 0)
        {
            Vector2 position = colorManager[key][colorManager[key].Count - 1].GetComponent<Circle_line>().position;
            Vector2 grid = PixelToGrid(position.x, position.y);
            if (Bridge[(int)grid.x, (int)grid.y] != null && Mathf.Abs(deltaL.x) == 1)
            {
                LCircle_line.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                LCircle_line.transform.GetChild(1).GetComponent<SpriteRenderer>().color = colorIndexL;
            }

        }
        Circle_line CL = LCircle_line.GetComponent<Circle_line>();
        CL.setScale(scale);
        CL.setColor(colorIndexL);
        if (!colorManager.ContainsKey(key))
        {
            colorManager.Add(key, new List<GameObject>());
        }
        Vector2 LastDelta = Vector2.zero;
        if (colorManager[key].Count > 0)
        {
            LastDelta = colorManager[key][colorManager[key].Count - 1].GetComponent<Circle_line>().Delta;
        }
        CL.setPosition(MatrixToPixel(x, y), deltaL, wO, LastDelta);
        CL.setGrid(x, y);

        CL.setActive(true);
        colorManager[key].Add(LCircle_line);
        checkComplete();
        return LCircle_line;

    }

    /// <summary>
    /// Hint handler. While running it spends one hint, picks a line that is missing or wrong,
    /// clears it, and redraws it cell by cell from mapLevel's solution. Other colors on the
    /// solution path are erased.
    /// </summary>
    public void suggestLines(int matrix, int level,int hint)
    {
        if (GameManager.instance.stateType == StateType.RUNNING)
        {
            // The decremented hint count is persisted under HINT and mirrored in GameManager.
            PlayerPrefs.SetInt("HINT", hint - 1);
            PlayerPrefs.Save();
            GameManager.instance.hint = hint - 1;


            // indexLine stays -1 until a candidate is found.
            int indexLine = -1;
            Grid GridTmpStart = new Grid(0, 0);
            Grid GridTmpEnd = new Grid(0, 0);
            // check circleIndex
            for (int i = 0; i < mapLevel.lines.Length; i++)
            {
                // First choice is a color never started, or one not connected, which is cleared.
                // Setting i past the end ends the scan.
                if (!circleIndex.ContainsKey(Lcolor[i].ToHexStringRGB()))
                {
                    indexLine = i;
                    i = Lcolor.Count;
                }
                //-> None push-> reset Linecolor
                else if (circleIndex[Lcolor[i].ToHexStringRGB()].Count < 2)
                {
                    string keyLExits = Lcolor[i].ToHexStringRGB();

                    clearLinecolorSugg(keyLExits);
                    indexLine = i;
                    i = Lcolor.Count; ;
                    break;
                }
            }
            // When every line is connected, each solution path is compared with the board. The
            // first line with a non-circle cell that is empty or held by another color is chosen.
            if (indexLine < 0)
            {
                // check if is Bridge , and contration with another Linecolor
                for (int i = 0; i < mapLevel.lines.Length; i++)
                {

                    // Cell numbers are dash-separated: '0-1-6' on 5x5 is (0,0), (1,0), (1,1). The
                    // first entry is skipped.
                    string[] points = mapLevel.lines[i].Split('-');
                    for (int j = 1; j < points.Length; j++)
                    {

                        int cell = int.Parse(points[j]);
                        ConvertIntToGrid(cell, ref GridTmpEnd);

                        if (circleArr[GridTmpEnd.X, GridTmpEnd.Y] == null)
                        {
                            if (circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].active == false)
                            {
                                string keyLExits = Lcolor[i].ToHexStringRGB();
                                clearLinecolorSugg(keyLExits);
                                indexLine = i;
                                j = points.Length;
                                i = mapLevel.lines.Length;
                            }

                            else if (circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].color != Lcolor[i])
                            {
                                string keyLExits = Lcolor[i].ToHexStringRGB();
                                clearLinecolorSugg(keyLExits);
                                indexLine = i;
                                j = points.Length;
                                i = mapLevel.lines.Length;
                            }
                        }

                    }
                }
            }
            if (indexLine < 0)
            {
                MyDebug.LogE("not found hint");
                indexLine = 0;
                string keyLExits = Lcolor[indexLine].ToHexStringRGB();
                {
                    clearLinecolorSugg(keyLExits);
                }
            }

            string[] point = mapLevel.lines[indexLine].Split('-');
            string key = Lcolor[indexLine].ToHexStringRGB();
            {
                clearLinecolorSugg(key);
            }
            // Same move rule as a player touch.
            if (colorIndexForCalcMove != Lcolor[indexLine])
            {
                colorIndexForCalcMove = Lcolor[indexLine];
                move++;
            }

            Vector2 vecStart = Vector2.zero;
            Vector2 vecEnd = Vector2.zero;
            // Each consecutive pair gives one unit delta, so '0-1-6' gives (1,0) then (0,1). The
            // segment is created on each pair's end cell.
            for (int i = 1; i < point.Length; i++)
            {
                int startCell = int.Parse(point[i - 1]);
                int endCell = int.Parse(point[i]);
                ConvertIntToGrid(startCell, ref GridTmpStart);
                vecStart.x = GridTmpStart.X;
                vecStart.y = GridTmpStart.Y;
                ConvertIntToGrid(endCell, ref GridTmpEnd);
                vecEnd.x = GridTmpEnd.X;
                vecEnd.y = GridTmpEnd.Y;
                Vector2 delta = vecEnd - vecStart;
                if (circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].active == true)
                {
                    // A different color already on the end cell is erased entirely, not just cut.
                    if (colorManager[circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].color.ToHexStringRGB()].Count > 0 && key.Equals(circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].color.ToHexStringRGB()) == false)
                    {
                        string keyLExits = circle_lineArrGrid[GridTmpEnd.X, GridTmpEnd.Y].color.ToHexStringRGB();
                        clearLinecolorSugg(keyLExits);
                    }

                }
                createLineColor(GridTmpEnd.X, GridTmpEnd.Y, delta, Lcolor[indexLine]);

                // Endpoints are rebuilt: the first pair's start circle becomes [0] and the last
                // pair's end circle is appended.
                if (i == 1)
                {
                    if (!circleIndex.ContainsKey(key))
                    {
                        circleIndex.Add(key, new List<Circle>());
                    }
                    circleIndex[key].Clear();
                    circleIndex[key].Add(circleArr[GridTmpStart.X, GridTmpStart.Y]);
                }
                else if (i == point.Length - 1)
                {

                    circleIndex[key].Add(circleArr[GridTmpEnd.X, GridTmpEnd.Y]);
                }
                //otherwise Have been supplement
            }
        }
    }
    /// <summary>
    /// Erases a color's fills, segments and endpoints. A color without a segment list is left
    /// alone.
    /// </summary>
    void clearLinecolorSugg(string keyLExits)
    {/// for first    
        if (colorManager.ContainsKey(keyLExits))
        {
            removeFillLine(keyLExits);
            for (int j = 0; j < colorManager[keyLExits].Count; j++)
            {
                colorManager[keyLExits][j].GetComponent<Circle_line>().setActive(false);

            }
            colorManager[keyLExits].Clear();

            circleIndex[keyLExits].Clear();

        }
    }

    /// <summary>
    /// Replaces the drawn lines with textured tiles, one per segment plus one for each line's start
    /// cell, animated in drawing order. terrain selects which color's tiles may host the special
    /// building. The tiles grouped by direction then go to the LoadItem coroutine for decorations.
    /// </summary>
    protected void transformLineTextTure(int terrain, List<int> GrBtnBig)
    {          //move color    
        
        Dictionary<int, List<GameObject>> lineTextureIndex = new Dictionary<int, List<GameObject>>();
        // Per-tile stagger is the total load time divided by m*m, so on 5x5 each tile starts 1/25
        // of the total after the previous one. Each animation lasts ten staggers.
        float delayTime = Const.TIMELOAD_LINE_TEXTURE / (m * m);


        float delayForBridge = 0;
        float delayForBridgeOrigin = 0;

        for (int i = 0; i < Lcolor.Count; i++)
        {
            string key = Lcolor[i].ToHexStringRGB();

            if (colorManager.ContainsKey(key))
            {
                List<GameObject> LTexture = new List<GameObject>();
                List<GameObject> LTextureWFirst = new List<GameObject>();
                // k is the color's index. It serves as the texture variant and as the key in
                // lineTextureIndex, which LoadItem treats as a terrain id.
                int k = i;
                int indext = k;
                for (int j = 0; j < colorManager[key].Count; j++)
                {

                    GameObject LtextureGj = ObjectManager.instance.getLineTexture(indext);
                    Circle_line CL = colorManager[key][j].GetComponent<Circle_line>();
                    Line_texture LT = LtextureGj.GetComponent<Line_texture>();
                    GameObject LnearTx = null;

                    // The extra first tile sits one cell back along the first segment's Delta, on
                    // the starting circle.
                    if (j == 0)
                    {
                        GameObject LFirst = ObjectManager.instance.getLineTexture(indext);
                        LFirst.transform.parent = gamescreen.transform;
                        Line_texture LtFirst = LFirst.GetComponent<Line_texture>();
                        LtFirst.setScale(scale);
                        Vector2 LgridFirst = PixelToGrid(CL.position.x, CL.position.y) - CL.Delta;
                        LtFirst.setPosition(MatrixToPixel((int)LgridFirst.x, (int)LgridFirst.y), CL.Delta, CL.LastDelta, k, wO, LnearTx);
                        LtFirst.isFirst = true;
                        LtFirst.Setpos(LgridFirst);
                        // Sorting order falls as y rises, so lower tiles draw in front. With m =
                        // 5, scale 1, tile y 0 and offsetY 0 it is 1425 - 142.5 - 60 = 1222.5,
                        // truncated to 1222; the children get one more.
                        LFirst.GetComponent<SpriteRenderer>().sortingOrder = (int)((285 * m) - (LFirst.transform.position.y + 285 * scale / 2) - (60 * scale - LFirst.GetComponent<Line_texture>().offsetY));

                        if (LFirst.transform.childCount >= 2)
                        {
                            LFirst.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (int)(285 * m + 1 - (LFirst.transform.position.y + 285 * scale / 2) - (60 * scale - LFirst.GetComponent<Line_texture>().offsetY)); ;
                            LFirst.transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = (int)(285 * m + 1 - (LFirst.transform.position.y + 285 * scale / 2) - (60 * scale - LFirst.GetComponent<Line_texture>().offsetY)); ;
                        }
                        // animation match line
                        LtFirst.LoadAnimation(delayForBridgeOrigin, delayTime * 10);
                        delayForBridgeOrigin += delayTime;

                        LTextureWFirst.Add(LFirst);
                    }


                    LTexture.Add(LtextureGj);
                    LTextureWFirst.Add(LtextureGj);
                    LtextureGj.transform.parent = gamescreen.transform;
                    // LnearTx links each tile to the previous tile of the same line; it is null
                    // for the first.
                    if (j > 0) LnearTx = LTexture[j - 1];
                    LT.setScale(scale);
                    LT.setPosition(CL.position, CL.Delta, CL.LastDelta, k, wO, LnearTx);

                    LT.Setpos(PixelToGrid(CL.position.x, CL.position.y));


                    // Tiles on bridges are collected per cell. When a second one arrives, the tile
                    // with the larger offsetY (the second on a tie) is hidden and left in the
                    // list, and the other is animated and removed, so each crossing ends with one
                    // hidden tile.
                    if (Bridge[(int)LT.gridpos.x, (int)LT.gridpos.y] != null)
                    {
                        if (!textureOnBridge.ContainsKey(LT.gridpos))
                        {
                            textureOnBridge.Add(LT.gridpos, new List<Line_texture>() { LT });
                        }
                        else
                        {
                            textureOnBridge[LT.gridpos].Add(LT);
                            if (textureOnBridge[LT.gridpos].Count == 2)
                            {
                                if (textureOnBridge[LT.gridpos][0].offsetY > textureOnBridge[LT.gridpos][1].offsetY)
                                {
                                    textureOnBridge[LT.gridpos][0].GetComponent<SpriteRenderer>().enabled = false;
                                    textureOnBridge[LT.gridpos][1].LoadAnimation(delayForBridge, delayTime * 10);
                                    textureOnBridge[LT.gridpos].RemoveAt(1);
                                }
                                else
                                {
                                    textureOnBridge[LT.gridpos][1].GetComponent<SpriteRenderer>().enabled = false;
                                    textureOnBridge[LT.gridpos][0].LoadAnimation(delayForBridgeOrigin, delayTime * 10);
                                    textureOnBridge[LT.gridpos].RemoveAt(0);
                                }

                            }
                        }


                    }
                    //sortingOrder for line 

                    LtextureGj.GetComponent<SpriteRenderer>().sortingOrder = (int)((285 * m) - (LtextureGj.transform.position.y + 285 * scale / 2) - (60 * scale - LtextureGj.GetComponent<Line_texture>().offsetY));
                    if (LtextureGj.transform.childCount >= 2)
                    {
                        LtextureGj.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (int)(285 * m + 1 - (LtextureGj.transform.position.y + 285 * scale / 2) - (60 * scale - LtextureGj.GetComponent<Line_texture>().offsetY));
                        LtextureGj.transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = (int)(285 * m + 1 - (LtextureGj.transform.position.y + 285 * scale / 2) - (60 * scale - LtextureGj.GetComponent<Line_texture>().offsetY));
                    }
                    // Tiles on bridge cells skip the normal animation. delayForBridge remembers
                    // this slot for the tile animated when its crossing pair completes.
                    if (textureOnBridge.ContainsKey(LT.gridpos) == false)
                    {
                        LT.LoadAnimation(delayForBridgeOrigin, delayTime * 10);
                    }
                    else
                    {
                        delayForBridge = delayForBridgeOrigin;
                    }

                    delayForBridgeOrigin += delayTime;
                }
                if (!lineTextureIndex.ContainsKey(k))
                {
                    lineTextureIndex.Add(k, LTextureWFirst);
                }
            }

        }

        // Each bridge cell's remaining tile becomes the bridge itself: unrotated, with the sprite
        // chosen by whether it runs vertically (delta_Tx.x of 0), children hidden, white, renamed
        // and animated after all lines.
        foreach (var item in textureOnBridge)
        {
            if (item.Value.Count > 0)
            {
                item.Value[0].transform.localRotation = Quaternion.Euler(0, 0, 0);
                if (item.Value[0].delta_Tx.x == 0)
                {
                    item.Value[0].GetComponent<SpriteRenderer>().sprite = GenObj.getBridgeSprite("height");

                    // Vertical bridges subtract half a cell instead of adding it, which raises
                    // their order above the tiles around them.
                    item.Value[0].GetComponent<SpriteRenderer>().sortingOrder = (int)(285 * m + 1 - (item.Value[0].transform.position.y - 285 * scale / 2) - (60 * scale - item.Value[0].GetComponent<Line_texture>().offsetY)); ;
                }
                else {
                    item.Value[0].GetComponent<SpriteRenderer>().sprite = GenObj.getBridgeSprite("width");             
                    // Horizontal bridges sit one order above the tile they replaced.
                    item.Value[0].GetComponent<SpriteRenderer>().sortingOrder = item.Value[0].GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
                for (int k = 0; k < item.Value[0].transform.childCount; k++)
                {
                    item.Value[0].transform.GetChild(k).gameObject.SetActive(false);
                }
                
                item.Value[0].GetComponent<SpriteRenderer>().color = Color.white;
                item.Value[0].GetComponent<SpriteRenderer>().enabled = true;
                item.Value[0].name = "Bridge";
                item.Value[0].LoadAnimation(delayForBridgeOrigin, delayTime * 10);
            }
        }
       
        // The special building's host tiles are chosen before grouping, so decoration code can
        // avoid them.
        List<GameObject> bigItem = loadBigItem(lineTextureIndex, terrain, GrBtnBig);

        //--------------GroupVH
        Dictionary<int, List<List<List<GameObject>>>> groupVH = groupVerticalLines(lineTextureIndex);
        // Decorations start at the last tile delay. m/50 is integer division, so nothing is
        // subtracted for boards under 50 cells wide.
        StartCoroutine(LoadItem(groupVH, delayForBridgeOrigin- m/50, bigItem,terrain));
    }

    /// <summary>
    /// Chooses tiles of color index terrain to host the special building. It returns two
    /// horizontally adjacent non-bridge tiles in one row below m-3, else one such tile, else none;
    /// a negative terrain returns an empty list.
    /// </summary>
    List<GameObject> loadBigItem(Dictionary<int, List<GameObject>> lineTextureIndex, int terrain, List<int> GrBtnBig)
    {
        List<GameObject> bigItem = new List<GameObject>();
        if (terrain < 0) return bigItem;

        for (int i = 0; i < lineTextureIndex[terrain].Count; i++)
        {
            bigItem.Add(lineTextureIndex[terrain][i]);
        }

        // Selection sort by |x| + |y - deltaY|, so tiles nearest the board centre are tried first.
        for (int i = 0; i < bigItem.Count - 1; i++)
        {
            for (int j = i + 1; j < bigItem.Count; j++)
            {
                float XA = Mathf.Abs(bigItem[i].transform.position.x) + Mathf.Abs(bigItem[i].transform.position.y - deltaY);
                float XB = Mathf.Abs(bigItem[j].transform.position.x) + Mathf.Abs(bigItem[j].transform.position.y - deltaY);
                if (XA > XB)
                {
                    GameObject temp = bigItem[i];
                    bigItem[i] = bigItem[j];
                    bigItem[j] = temp;
                }
            }
        }


        List<GameObject> landmarkCells = new List<GameObject>();
        for (int i = 0; i < bigItem.Count - 1; i++)
        {
            for (int j = i + 1; j < bigItem.Count; j++)
            {
                Vector2 ptA = bigItem[i].GetComponent<Line_texture>().gridpos;
                Vector2 ptB = bigItem[j].GetComponent<Line_texture>().gridpos;
                // Row limit: with m = 6, only rows 0, 1 and 2 qualify.
                if (Bridge[(int)ptA.x, (int)ptA.y] == null && Bridge[(int)ptB.x, (int)ptB.y] == null
                    && Mathf.Abs(ptA.x - ptB.x) == 1 && ptA.y == ptB.y
                    && ptA.y < m - 3)
                {
                    landmarkCells.Add(bigItem[i]);
                    landmarkCells.Add(bigItem[j]);
                    j = bigItem.Count;
                    i = bigItem.Count;
                }
            }
        }
        // No adjacent pair was found, so the first qualifying single tile is used.
        if (landmarkCells.Count == 0)
        {
            for (int i = 0; i < bigItem.Count; i++)
            {
                Vector2 ptz = PixelToGrid(bigItem[i].transform.position.x, bigItem[i].transform.position.y);
                if (ptz.y < m - 3 && Bridge[(int)ptz.x, (int)ptz.y] == null)
                {
                    landmarkCells.Add(bigItem[i]);
                    i = bigItem.Count;
                }
            }
        }


        return landmarkCells;
    }

    /// <summary>
    /// True when two consecutive kept cells of the line's solution path have numbers differing by
    /// one. Only cells numbered up to m*(m-3) are kept, which is 18 on 6x6.
    /// </summary>
    bool checkTitleForBigItem(int indexLine)
    {
        List<int> LtempForTtitle = new List<int>();
        string[] points = mapLevel.lines[indexLine].Split('-');
        for (int j = 0; j < points.Length; j++)
        {

            int cell = int.Parse(points[j]);
            if (cell <= m * (m - 3))
            {
                LtempForTtitle.Add(cell);
            }
        }
        if (LtempForTtitle.Count >= 2)
        {
            for (int i = 0; i < LtempForTtitle.Count - 1; i++)
            {
                if (Mathf.Abs(LtempForTtitle[i] - LtempForTtitle[i + 1]) == 1)
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Coroutine that decorates the tiles for each key 0..9 present in groupVH, one frame apart;
    /// each entry is [vertical runs, horizontal runs, 2x2 blocks]. It then places the special
    /// building, sorts items into house levels, rebalances them and scale-tweens the rest. The last
    /// tween's completion calls onFinishLoadItem.
    /// </summary>
    IEnumerator LoadItem(Dictionary<int, List<List<List<GameObject>>>> groupVH, float delay, List<GameObject> bigItem, int terrain)
    {
        List<Transform> Litem = new List<Transform>();
       
        
        for (int i = 0; i < 10; i++)
        {
            if (groupVH.ContainsKey(i))
            {
                // Yields once per present key, spreading the work over frames.
                yield return null;
                int key = i;
                switch (key)
                {

                    case Const.TERRAIN_RAILWAY:
                    // railway
                        {
                            for (int j = 0; j < groupVH[key].Count; j++)
                            {
                                for (int k = 0; k < groupVH[key][j].Count; k++)
                                {

                                    // countL is the run length, plus one when the run does not
                                    // begin with a line's first tile. When that extra is counted,
                                    // item positions start at index 0.
                                    int countL = groupVH[key][j][k].Count;
                                    if (groupVH[key][j][k].Count > 0)
                                    {
                                        if (groupVH[key][j][k][0].GetComponent<Line_texture>().isFirst == false)
                                        {
                                            countL += 1;
                                        }
                                    }

                                    // Railway: the first horizontal run of at least three counted
                                    // cells gets one item, at index 0 with the extra cell or else
                                    // at countL/2 (1 for 3). Both loops then end, so at most one
                                    // item is placed; a bridge tile moves on to the next run.
                                    if (j == 1 && countL >= 3)
                                    {
                                        int indexTru = countL > groupVH[key][j][k].Count ? 0 : Mathf.FloorToInt(countL / 2);
                                        GameObject iten = groupVH[key][j][k][indexTru];
                                        Vector2 gridItem = iten.GetComponent<Line_texture>().gridpos;
                                        if (Bridge[(int)gridItem.x, (int)gridItem.y] != null)
                                        {
                                            continue;
                                        }

                                        GameObject itemIndext = ObjectManager.instance.getEmpty();
                                        itemIndext.name = "Item_railway";
                                        itemIndext.transform.SetParent(iten.transform.parent);

                                        itemIndext.transform.localPosition = iten.transform.localPosition;

                                        itemIndext.transform.localScale = SetVectorTmp(scale, scale);

                                        Transform item = ObjectManager.instance.getItem().transform;
                                        item.name = GenObj.Item[3].transform.GetChild(0).name;
                                        item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[3].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
                                        item.SetParent(itemIndext.transform);
                                        item.localPosition = SetVectorTmp(0, 0);
                                        Litem.Add(item);
                                      

                                        item.GetComponent<SpriteRenderer>().enabled = true;

                                        // Same front-to-back rule as the tiles: lower items get
                                        // higher orders.
                                        float frontY = 285 * m - item.position.y;

                                        int sort = (int)(frontY - (60 * scale - iten.GetComponent<Line_texture>().offsetY));
                                        item.GetComponent<SpriteRenderer>().sortingOrder = sort;
                                        j = groupVH[key].Count;
                                        break;
                                    }
                                }
                            }

                            break;
                        }
                    case Const.TERRAIN_WATER:
                        {// water                    
                            for (int j = 0; j < groupVH[key].Count; j++)
                            {

                                for (int k = 0; k < groupVH[key][j].Count; k++)
                                {

                                    if (j < 2)
                                    {
                                        int countL = groupVH[key][j][k].Count;
                                        if (groupVH[key][j][k].Count > 0)
                                        {
                                            if (groupVH[key][j][k][0].GetComponent<Line_texture>().isFirst == false)
                                            {
                                                countL += 1;
                                            }
                                        }
                                        // Water: vertical and horizontal runs get one item per
                                        // three counted cells, so 7 cells give two, at indices 1
                                        // and 4, or 0 and 3 with the extra cell. Bridge and
                                        // special-building tiles are skipped.
                                        int numShip = countL / 3;
                                        for (int nS = 0; nS < numShip; nS++)
                                        {
                                            int indexIt = countL > groupVH[key][j][k].Count ? nS * 3 : nS * 3 + 1;
                                            GameObject iten = groupVH[key][j][k][indexIt];
                                            Vector2 gridItem = iten.GetComponent<Line_texture>().gridpos;
                                            if (Bridge[(int)gridItem.x, (int)gridItem.y] != null)
                                            {
                                                continue;
                                            }

                                            if (bigItem.Contains(iten))
                                            {
                                                continue;
                                            }

                                            GameObject itemIndext = ObjectManager.instance.getEmpty();
                                            itemIndext.name = "Item_water";
                                            itemIndext.transform.SetParent(iten.transform.parent);
                                            itemIndext.transform.localPosition = iten.transform.localPosition;

                                            itemIndext.transform.localScale = SetVectorTmp(scale, scale);
                                            if (j == 1)
                                            {

                                                // Horizontal runs use water children 0 to 2 and
                                                // vertical runs children 3 and 4; Random.Range with
                                                // ints excludes the upper bound.
                                                int indexCar = Random.Range(0, 3);
                                                Transform item = ObjectManager.instance.getItem().transform;
                                                item.name = GenObj.Item[2].transform.GetChild(indexCar).name;
                                                item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[2].transform.GetChild(indexCar).GetComponent<SpriteRenderer>().sprite;
                                                item.SetParent(itemIndext.transform);
                                                item.localPosition = SetVectorTmp(0, 0);
                                                Litem.Add(item);
                                               

                                                item.GetComponent<SpriteRenderer>().enabled = true;

                                                float frontY = 285 * m - item.position.y;
                                                int sort = (int)(frontY - (60 * scale - iten.GetComponent<Line_texture>().offsetY));
                                                item.GetComponent<SpriteRenderer>().sortingOrder = sort;
                                            }
                                            else if (j == 0)
                                            {
                                                int indexCar = Random.Range(3, 5);
                                                Transform item = ObjectManager.instance.getItem().transform;
                                                item.name = GenObj.Item[2].transform.GetChild(indexCar).name;
                                                item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[2].transform.GetChild(indexCar).GetComponent<SpriteRenderer>().sprite;
                                                item.SetParent(itemIndext.transform);

                                                item.localPosition = SetVectorTmp(0, 0);
                                                Litem.Add(item);

                                                item.GetComponent<SpriteRenderer>().enabled = true;

                                                float frontY = 285 * m - item.position.y;
                                                int sort = (int)(frontY - (60 * scale - iten.GetComponent<Line_texture>().offsetY));
                                                item.GetComponent<SpriteRenderer>().sortingOrder = sort;
                                            }
                                        }
                                    }
                                    else if (j == 2)
                                    {
                                        // Each 2x2 block gets one item at the mean of its four
                                        // tiles' positions.
                                        Vector3 vecCenter = Vector3.zero;
                                        for (int n = 0; n < groupVH[key][2][k].Count; n++)
                                        {
                                            GameObject itenFirst = groupVH[key][2][k][n];
                                            vecCenter += itenFirst.transform.localPosition;
                                        }
                                        vecCenter.x = vecCenter.x / 4;
                                        vecCenter.y = vecCenter.y / 4;
                                        GameObject itemIndext = ObjectManager.instance.getEmpty();
                                        itemIndext.name = "Item_water";
                                        itemIndext.transform.parent = gamescreen.transform;
                                        itemIndext.transform.localPosition = vecCenter;
                                        itemIndext.transform.localScale = SetVectorTmp(scale, scale);

                                        int indexCar = Random.Range(0, 3);
                                        Transform item = ObjectManager.instance.getItem().transform;
                                        item.name = GenObj.Item[2].transform.GetChild(indexCar).name;
                                        item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[2].transform.GetChild(indexCar).GetComponent<SpriteRenderer>().sprite;
                                        item.SetParent(itemIndext.transform);

                                        item.localPosition = SetVectorTmp(0, 0);
                                        Litem.Add(item);
                                   

                                        item.GetComponent<SpriteRenderer>().enabled = true;

                                        float frontY = 285 * m - item.position.y;
                                        int sort = (int)(frontY);
                                        item.GetComponent<SpriteRenderer>().sortingOrder = sort;

                                    }


                                }
                            }





                            break;
                        }

                    case 0:
                        {
                            // Keys 0, 1, 5, 7 and 9 all use city buildings.
                            BuildItem("city", groupVH[key], ref Litem, bigItem);
                            break;
                        }
                    case 1:
                        {
                            BuildItem("city", groupVH[key], ref Litem, bigItem);
                            break;
                        }
                    case 5:
                        {
                            BuildItem("city", groupVH[key], ref Litem, bigItem);
                            break;
                        }
                    case Const.TERRAIN_STREET:
                        {// street
                            for (int j = 0; j < groupVH[key].Count; j++)
                            {

                                for (int k = 0; k < groupVH[key][j].Count; k++)
                                {
                                    for (int l = 0; l < groupVH[key][j][k].Count; l++)
                                    {
                                        int ran;
                                        // Street: each tile gets one item with chance 3 in 4,
                                        // since Random.Range(0,4) yields 0 to 3. Bridge tiles and
                                        // tiles flagged isSquareAngle get no vehicle.
                                        if (Random.Range(0, 4) != 3)
                                        {
                                            ran = 1;
                                        }
                                        else ran = 0;
                                        for (int count = 0; count < ran; count++)
                                        {
                                            GameObject iten = groupVH[key][j][k][l];
                                            Vector2 grid = iten.GetComponent<Line_texture>().gridpos;
                                            if (Bridge[(int)grid.x, (int)grid.y] != null)
                                            {
                                                continue;
                                            }

                                            GameObject itemIndext = ObjectManager.instance.getEmpty();


                                            itemIndext.name = "Item_Street";
                                            itemIndext.transform.SetParent(iten.transform.parent);




                                            itemIndext.transform.localPosition = iten.transform.localPosition;

                                            itemIndext.transform.localScale = SetVectorTmp(scale, scale);

                                            if (iten.GetComponent<Line_texture>().isSquareAngle == false)
                                            {

                                                if (j == 1)
                                                {

                                                    int indexCar = Random.Range(0, 3);
                                                    Transform item = ObjectManager.instance.getItem().transform;
                                                    item.name = GenObj.Item[1].transform.GetChild(indexCar).name;
                                                    item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[1].transform.GetChild(indexCar).GetComponent<SpriteRenderer>().sprite;
                                                    item.SetParent(itemIndext.transform);
                                                    Litem.Add(item);
                                                 


                                                    item.GetComponent<SpriteRenderer>().enabled = true;


                                                    // Horizontal-run vehicles sit at +71.25 or -71.25
                                                    // vertically (0 or 1 times 142.5, minus 71.25) from
                                                    // the tile centre.
                                                    item.localPosition = SetVectorTmp(0, UnityEngine.Random.Range(0, 2) * 142.5f - 142.5f / 2);

                                                    float frontY = 285 * m - item.position.y;
                                                    int sort = (int)(frontY - (60 * scale - iten.GetComponent<Line_texture>().offsetY));
                                                    item.GetComponent<SpriteRenderer>().sortingOrder = sort;

                                                }
                                                else if (j == 0)
                                                {

                                                    int indexCar = Random.Range(3, 6);
                                                    Transform item = ObjectManager.instance.getItem().transform;
                                                    item.name = GenObj.Item[1].transform.GetChild(indexCar).name;
                                                    item.GetComponent<SpriteRenderer>().sprite = GenObj.Item[1].transform.GetChild(indexCar).GetComponent<SpriteRenderer>().sprite;

                                                    item.SetParent(itemIndext.transform);
                                                    Litem.Add(item);
                                                  

                                                    item.GetComponent<SpriteRenderer>().enabled = true;

                                                    // Vertical-run vehicles use children 3 to 5 and are
                                                    // offset by the same amount horizontally.
                                                    item.localPosition = SetVectorTmp(UnityEngine.Random.Range(0, 2) * 142.5f - 142.5f / 2, 0);

                                                    float frontY = 285 * m - item.position.y;
                                                    int sort = (int)(frontY - (60 * scale - iten.GetComponent<Line_texture>().offsetY));
                                                    item.GetComponent<SpriteRenderer>().sortingOrder = sort;

                                                }

                                            }



                                        }
                                    }
                                }

                            }

                            break;
                        }
                    case 7:
                        {
                            BuildItem("city", groupVH[key], ref Litem, bigItem);
                            break;
                        }

                    case 9:
                        {
                            BuildItem("city", groupVH[key], ref Litem, bigItem);
                            break;
                        }
                    case Const.TERRAIN_TREE:
                        {
                            // Tree terrain uses the pine-forest building group, and key 2 the
                            // two-branch forest.
                            BuildItem("pineforest", groupVH[key], ref Litem, bigItem);
                            
                            break;
                        }
                    case 2:
                        {
                            BuildItem("2branchforest", groupVH[key], ref Litem, bigItem);
                            break;
                        }

                }

            }
        }
      
        // The special building is placed only when loadBigItem found host tiles; the offsets move
        // it inside its holder.
        float offsetX = 0;
        float offsetY = 0;
        if(bigItem.Count > 0)
        {
            int BigIndex = 0;

            // BigIndex picks a child of SpecialBuildingsPrefab by pack name and, for some packs,
            // by whether two host tiles were found or the terrain is water. An unknown pack logs
            // an error and uses child 0.
            switch (GameManager.instance.packName)
            {
                case "Saigon":
                    {
                        if(bigItem.Count == 2)
                        {
                            BigIndex = Random.Range(0, 2);
                        }
                        else
                        {
                            BigIndex = 2;
                        }
                        break;
                    }
                case "Da Nang":
                    {
                        if (terrain == Const.TERRAIN_WATER)//ocean
                        {
                            BigIndex = 0;
                        }
                        else
                        {
                            BigIndex = 1;
                        }
                        break;
                    }
                case "Sydney":
                    {
                        if (terrain == Const.TERRAIN_WATER)//ocean
                        {
                            BigIndex = 0;
                        }
                        else
                        {
                            BigIndex = 1;
                        }
                        break;
                    }
                
                case "New York":
                case "Rio de Janeiro":
                case "Hanoi":
                case "Tokyo":
                case "London":
                case "Paris":
                case "Christmas":
                case "Pisa":
                    {
                        BigIndex = 0;
                        break;
                    }
                case "Kid":
                    {
                        if (bigItem.Count == 2)
                        {
                            BigIndex = Random.Range(0, 2);
                        }
                        else
                        {
                            // Random.Range(2,4) yields 2 or 3.
                            BigIndex = Random.Range(2, 4);
                        }
                        if(BigIndex == 0)
                        {
                            offsetX = 0;
                            offsetY = 120f;
                        }
                        else if (BigIndex == 1)
                        {
                            offsetX = 0;
                            offsetY = 150f;
                        }
                        else if (BigIndex == 2)
                        {
                            offsetX = 0;
                            offsetY = 250f;
                        }
                        else if (BigIndex == 3)
                        {
                            offsetX = 0;
                            offsetY = 220f;
                        }
                        break;
                    }
                case "Amsterdam":
                    {
                        if (bigItem.Count == 2)
                        {
                            BigIndex = 0;
                        }
                        else
                        {
                            BigIndex = 1;
                        }
                        if(BigIndex == 0)
                        {
                            offsetX = 10;
                            offsetY = 380;
                        }
                        else
                        {
                            offsetX = 0;
                            offsetY = 250;
                        }
                        break;
                    }
                case "Moscow":
                    {
                        if (bigItem.Count == 2)
                        {
                            BigIndex = 0;
                        }
                        else
                        {
                            BigIndex = 1;
                        }
                        if (BigIndex == 0)
                        {
                            offsetX = 0;
                            offsetY = 370;
                        }
                        else
                        {
                            offsetX = 0;
                            offsetY = 270;
                        }
                        break;
                    }
                default: MyDebug.LogE("not found packName"); break;
            }
            
            GameObject BigItGj = Instantiate(GenObj.GEmpty);
            Transform BigItTf = Instantiate(SpecialBuildingsPrefab.transform.GetChild(BigIndex));
            // The holder goes at the first host tile, or, with two tiles, at the midpoint of their
            // x positions with the first tile's y.
            vectorTmp = bigItem[0].transform.position;
            if (bigItem.Count == 2)
            {
                vectorTmp.x = (bigItem[0].transform.position.x + bigItem[1].transform.position.x) / 2;
            }
            BigItGj.transform.parent = gamescreen.transform;
            BigItGj.transform.position = vectorTmp;           
            BigItGj.transform.localScale = SetVectorTmp(scale, scale);
            BigItTf.transform.parent = BigItGj.transform;
            BigItTf.transform.localPosition = new Vector2(offsetX, offsetY);
            // The building's mesh renderer and skeleton animation start disabled and are switched
            // on here.
            BigItTf.GetComponent<MeshRenderer>().enabled = true;
            BigItTf.GetComponent<SkeletonAnimation>().enabled = true;
            // Added last, so Litem's final element is this building; the classification loop below
            // stops before the last element.
            Litem.Add(BigItTf);

            // The building's order uses the same front-to-back rule without the offset term.
            float frontY = 285 * m - BigItGj.transform.position.y;
            int sort = (int)(frontY);
            BigItTf.GetComponent<SkeletonAnimation>().setSortingOrder(sort);
            
        }

        //order and animation

        List<Transform> houselv1 = new List<Transform>();
        List<Transform> houselv2 = new List<Transform>();
        List<Transform> houselv3 = new List<Transform>();
        List<Transform> diffItem = new List<Transform>();


        // Every item except Litem's last is sorted by name, with underscores removed, into lvl1,
        // lvl2, lvl3 or other.
        for (int i = 0; i < Litem.Count - 1; i++)
        {
            string Lname = Litem[i].name.Replace("_", string.Empty);
            if (Lname.Contains("lvl1"))
            {
                houselv1.Add(Litem[i]);
            }
            else if (Lname.Contains("lvl2"))
            {
                houselv2.Add(Litem[i]);
            }
            else if (Lname.Contains("lvl3"))
            {
                houselv3.Add(Litem[i]);
            }
            else
            {
                diffItem.Add(Litem[i]);
            }
        }
        // House levels are rebalanced before the hand-off.
        settingNumberBuilding(ref houselv1, ref houselv2, ref houselv3);
        // Other items scale-tween after the decoration delay. The last one's completion passes the
        // house lists and Litem's last element to onFinishLoadItem; with no other items, no tween
        // here triggers it.
        for (int i = 0; i < diffItem.Count; i++)
        {
            if (i == diffItem.Count - 1)
            {
                Go.to(diffItem[i], Const.TIMELOAD_ITEM, new GoTweenConfig().scale(1f, false).setDelay(delay)).setOnCompleteHandler(c => {
                    onFinishLoadItem(houselv1, houselv2, houselv3, Litem[Litem.Count - 1]);
                });
            }
            else
            {
                Go.to(diffItem[i], Const.TIMELOAD_ITEM, new GoTweenConfig().scale(1f, false).setDelay(delay));
            }
        }

    }

    public abstract void onFinishLoadItem( List<Transform> LstLv1, List<Transform> LstLv2, List<Transform> LstLv3, Transform specialItem);

    /// <summary>
    /// Reassigns house levels to truncated percentages of all houses, taking from the front of each
    /// list and restyling via changeHouseLevel. Without level-3 houses, level 2 is set to 35%: ten
    /// houses with one at level 2 promote two from level 1. Otherwise level 1 is set to 20% and
    /// then level 2 to 30%, the rest at level 3, so 5/3/2 becomes 2/3/5.
    /// </summary>
    void settingNumberBuilding(ref List<Transform> houselv1, ref List<Transform> houselv2, ref List<Transform> houselv3)
    {
        int total = houselv1.Count + houselv2.Count + houselv3.Count;
        if (houselv3.Count == 0)
        {
            int hsLv2 = (int)(total * 35f / 100);
            if (hsLv2 > houselv2.Count)
            {
                int numberLv1tolv2 = hsLv2 - houselv2.Count;
                for (int i = 0; i < numberLv1tolv2; i++)
                {
                    Transform item = houselv1[0];
                    GenObj.changeHouseLevel(ref item, 2);
                    houselv2.Add(item);
                    houselv1.RemoveAt(0);

                }
            }
            else if (houselv2.Count > hsLv2)
            {
                int numberLv1tolv2 = houselv2.Count - hsLv2;
                for (int i = 0; i < numberLv1tolv2; i++)
                {
                    Transform item = houselv2[0];
                    GenObj.changeHouseLevel(ref item, 1);
                    houselv1.Add(item);
                    houselv2.RemoveAt(0);
                }
            }
        }
        else
        {
         
            int hsLv1 = (int)(total * 20f / 100);


            // level 1
            if (houselv1.Count > hsLv1)
            {
                int numberLv1tolv3 = houselv1.Count - hsLv1;
                for (int i = 0; i < numberLv1tolv3; i++)
                {
                    Transform item = houselv1[0];
                    GenObj.changeHouseLevel(ref item, 3);
                    houselv3.Add(item);
                    houselv1.RemoveAt(0);
                }
            }
            else if (hsLv1 > houselv1.Count)
            {

                int numberLv1tolv3 = hsLv1 - houselv1.Count;
                int number2tolv1 = 0;
                for (int i = 0; i < numberLv1tolv3; i++)
                {
                    // A level-1 shortage is filled from level 3 first, then from level 2.
                    if (i < houselv3.Count)
                    {
                        Transform item = houselv3[0];
                        GenObj.changeHouseLevel(ref item, 1);
                        houselv3.RemoveAt(0);
                        houselv1.Add(item);

                    }
                    else
                    {
                        Transform item = houselv2[0];
                        GenObj.changeHouseLevel(ref item, 1);
                        houselv2.RemoveAt(0);
                        houselv1.Add(item);
                        number2tolv1++;
                    }
                }
            }
            // Level 2 is settled after level 1, using level 3 as the source or the destination.
            int hsLv2 = (int)(total * 30f / 100);
            //level2
            if (houselv2.Count > hsLv2)
            {
                int numberLv23 = houselv2.Count - hsLv2;
                for (int i = 0; i < numberLv23; i++)
                {
                    Transform item = houselv2[0];
                    GenObj.changeHouseLevel(ref item, 3);
                    houselv3.Add(item);
                    houselv2.RemoveAt(0);
                }
            }
            else if (hsLv2 > houselv2.Count)
            {
                int numberLv1tolv2 = hsLv2 - houselv2.Count;
                for (int i = 0; i < numberLv1tolv2; i++)
                {
                    Transform item = houselv3[0];
                    GenObj.changeHouseLevel(ref item, 2);
                    houselv2.Add(item);
                    houselv3.RemoveAt(0);
                }
            }

        }
    }


    /// <summary>
    /// Places building groups along runs, alternating between the first remaining vertical run
    /// (index 0) and horizontal run (index 1) and removing each after use, then one 2x2 building
    /// per block. Groups span 2 or 3 tiles while at least three remain, otherwise the remainder.
    /// Gaps between groups are one cell for the city style or when m &lt; 8, otherwise one or two.
    /// </summary>
    void BuildItem(string style, List<List<List<GameObject>>> groupVH, ref List<Transform> Litem, List<GameObject> bigItem)
    {
        int i = 1;
        bool endedOnLastCell = true;
        if (groupVH[0].Count > 0)
        {
            // Vertical runs go first when the first vertical run begins with a line's first tile;
            // otherwise horizontal runs go first.
            i = groupVH[0][0][0].GetComponent<Line_texture>().isFirst ? 0 : 1;
        }
        while ((groupVH[0].Count + groupVH[1].Count) > 0)
        {

            int countL = groupVH[i].Count > 0 ? groupVH[i][0].Count : 0;
            int groupSize = 1;
            int nextIndex = 0;
            // If the previous run did not end exactly on its last cell, this run starts after a
            // gap.
            if (endedOnLastCell == false)
            {
                int sub = Random.Range(1, style == "city" ? 2 : 3);
                if (m < 8) sub = 1;
                countL -= sub;
                nextIndex += sub;
            }


            // On 8x8, a city run of 7 may go: a group of 3 leaves 4, the gap leaves 3, a group of
            // 3 leaves 0, the gap leaves -1, so endedOnLastCell becomes false.
            while (countL > 0)
            {
                if (countL >= 3)
                {
                    groupSize = Random.Range(2, 4);
                }
                else groupSize = countL;
                countL -= groupSize;
                GameObject itemFirst = groupVH[i][0][nextIndex];
                GameObject itemLast = groupVH[i][0][nextIndex + groupSize - 1];
                // The group is centred at the midpoint of its first and last tile.
                Vector3 vectorCenter = itemFirst.transform.localPosition + itemLast.transform.localPosition;
                vectorCenter.x = vectorCenter.x / 2;
                vectorCenter.y = vectorCenter.y / 2;
                // The building key is the size plus 'w' for horizontal or 'h' for vertical runs,
                // such as '3w'; single tiles use '1'.
                GameObject itemIndextF = GenObj.GetBtn(style, groupSize > 1 ? groupSize + (i == 1 ? "w" : "h") : groupSize.ToString(), this, vectorCenter);
                float offset = itemFirst.GetComponent<Line_texture>().offsetY;
                itemIndextF.transform.SetParent(gamescreen.transform);
                itemIndextF.transform.localPosition = vectorCenter;
                itemIndextF.transform.localScale = SetVectorTmp(scale, scale);

                for (int jj = 0; jj < itemIndextF.transform.childCount; jj++)
                {
                    Transform item = itemIndextF.transform.GetChild(jj);


                    // Each child's board position decides whether it overlaps a bridge or
                    // special-building cell; such children stay hidden and are not added to Litem.
                    Vector2 vecOfItem = item.localPosition * scale + vectorCenter;
                    vecOfItem.y -= offset;
                    int sort = (int)(((285 * m) - item.position.y) - (60 * scale - itemFirst.GetComponent<Line_texture>().offsetY));
                    bool isCollosionNearBridge = false;
                    if (i == 1)
                    {
                        isCollosionNearBridge = checkCollistionWithBridge(item, vecOfItem);
                    }
                    if (bigItemContans(bigItem, vecOfItem) == false && isCollosionNearBridge == false)
                    {
                        item.GetComponent<SpriteRenderer>().sortingOrder = sort;
                        item.GetComponent<SpriteRenderer>().enabled = true;
                        Litem.Add(item);
                    }
                }
                nextIndex += groupSize;

                int sub = Random.Range(1, style == "city" ? 2 : 3);
                if (m < 8) sub = 1;
                countL -= sub;
                nextIndex += sub;
            }
            // True only when the trailing gap lands exactly on zero.
            endedOnLastCell = countL == 0;
            if (groupVH[i].Count > 0)
            {
                groupVH[i].RemoveAt(0);
            }

            // Switches to the other orientation for the next pass.
            i = (i == 0) ? 1 : 0;


        }
        //end wight and height
        for (int i2 = 0; i2 < groupVH[2].Count; i2++)
        {
            Vector3 vectorCenter = Vector3.zero;
            for (int j = 0; j < groupVH[2][i2].Count; j++)
            {
                GameObject itemFirst = groupVH[2][i2][j];
                vectorCenter += itemFirst.transform.localPosition;
            }

            // The block centre is the mean of its four tiles.
            vectorCenter.x = vectorCenter.x / 4;
            vectorCenter.y = vectorCenter.y / 4;

            GameObject itemIndext = GenObj.GetBtn(style, "2x2", this, vectorCenter);
            itemIndext.transform.parent = gamescreen.transform;

            itemIndext.transform.localPosition = vectorCenter;
            itemIndext.transform.localScale = SetVectorTmp(scale, scale);
            for (int ii = 0; ii < itemIndext.transform.childCount; ii++)
            {
                Transform item = itemIndext.transform.GetChild(ii);
                Vector2 vecOfItem = item.localPosition * scale + vectorCenter;
                int sort = (int)(((285 * m) - item.position.y) - (60 * scale - groupVH[2][i2][0].GetComponent<Line_texture>().offsetY));
                bool isCollosionNearBridge = false;
                if (i == 1)
                {
                    isCollosionNearBridge = checkCollistionWithBridge(item, vecOfItem);
                }
                if (bigItemContans(bigItem, vecOfItem) == false && isCollosionNearBridge == false)
                {
                    item.GetComponent<SpriteRenderer>().sortingOrder = sort;
                    item.GetComponent<SpriteRenderer>().enabled = true;
                    Litem.Add(item);
                }

            }
        }
    }
    /// <summary>
    /// True if the left or right edge of the item's rect, half its width from vec, falls in a
    /// bridge cell. Column 0 and columns past the board are not checked.
    /// </summary>
    bool checkCollistionWithBridge (Transform it, Vector2 vec) {
        RectTransform rt = it.GetComponent<RectTransform>();
        float vecLeft = vec.x - rt.rect.width / 2;
        float vecRight = vec.x + rt.rect.width / 2;
        Vector2 grid = PixelToGrid(vecLeft, vec.y);
        if ((int)grid.x < m && (int)grid.x > 0) {
            if (Bridge[(int)grid.x, (int)grid.y]!=null)
            {
                return true;
            }
        }
        grid = PixelToGrid(vecRight, vec.y);
        if ((int)grid.x < m && (int)grid.x > 0)
        {
            if (Bridge[(int)grid.x, (int)grid.y] != null)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when the point's cell holds a bridge or one of the special building's host tiles.
    /// </summary>
    bool bigItemContans(List<GameObject> bigItem, Vector2 vec)
    {
        Vector2 grid = PixelToGrid(vec.x, vec.y);
        if (Bridge[(int)grid.x, (int)grid.y] != null) return true;
        for (int i = 0; i < bigItem.Count; i++)
        {
            if (grid == bigItem[i].GetComponent<Line_texture>().gridpos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shared scratch vector. Methods return it by value, so callers get a copy, but its contents
    /// change with every helper call.
    /// </summary>
    Vector2 vectorTmp = Vector2.zero;



    Vector2 SetVectorTmp(float x, float y)
    {
        vectorTmp.x = x;
        vectorTmp.y = y;
        return vectorTmp;
    }

    /// <summary>
    /// Splits each color's tiles, in drawing order, into runs: consecutive vertical tiles form
    /// height runs and horizontal ones width runs, and a tile of one orientation closes the other's
    /// run. Tiles in 2x2 blocks are left out and neither extend nor close a run. The star bonus is
    /// granted only when no line contains a block.
    /// </summary>
    Dictionary<int, List<List<List<GameObject>>>> groupVerticalLines(Dictionary<int, List<GameObject>> lineTextureManager)
    {
        Dictionary<int, List<List<List<GameObject>>>> LstLineTextureManager = new Dictionary<int, List<List<List<GameObject>>>>();
        GameManager.instance.plusForPefectMove = 1;

        for (int i = 0; i < 10; i++)
        {
            if (lineTextureManager.ContainsKey(i))
            {
                List<List<GameObject>> LHeight = new List<List<GameObject>>();
                List<List<GameObject>> LWidth = new List<List<GameObject>>();
                List<GameObject> LtemH = new List<GameObject>();
                List<GameObject> LtemW = new List<GameObject>();
                // checkSquareForLine runs first, so square4 flags are set before the split reads
                // them.
                List<List<GameObject>> founded = checkSquareForLine(lineTextureManager, i);
                if(founded.Count > 0)
                {
                    GameManager.instance.plusForPefectMove = 0;
                }


                //check
                for (int j = 0; j < lineTextureManager[i].Count; j++)
                {
                    Line_texture LT = lineTextureManager[i][j].GetComponent<Line_texture>();


                    if (LT.Vertical)
                    {
                        if (!LT.square4)
                            LtemH.Add(LT.gameObject);

                    }
                    else if (LT.Vertical == false && !LT.square4)
                    {
                        if (LtemH.Count >= 1)
                        {
                            LHeight.Add(LtemH);
                        }
                        LtemH = new List<GameObject>();
                    }

                    if (LT.Vertical == false && !LT.square4)
                    {
                        LtemW.Add(LT.gameObject);
                    }
                    else if (LT.Vertical && !LT.square4)
                    {
                        if (LtemW.Count >= 1)
                        {
                            LWidth.Add(LtemW);
                        }

                        LtemW = new List<GameObject>();
                    }

                }
                // Runs still open after the last tile are added here.
                if (LtemW.Count >= 1 && LWidth.Contains(LtemW) == false)
                {
                    LWidth.Add(LtemW);
                }
                if (LtemH.Count >= 1 && LHeight.Contains(LtemH) == false)
                {
                    LHeight.Add(LtemH);
                }




                if (LstLineTextureManager.ContainsKey(i) == false)
                {
                    LstLineTextureManager.Add(i, new List<List<List<GameObject>>>());

                }

                LstLineTextureManager[i].Add(LHeight);
                LstLineTextureManager[i].Add(LWidth);
                LstLineTextureManager[i].Add(founded);
            }
        }


        // star grows by plusForPefectMove, which is 1 or 0.
        GameManager.instance.star += GameManager.instance.plusForPefectMove;
        return LstLineTextureManager;
    }

    /// <summary>
    /// Finds 2x2 blocks in one line's tiles. A tile whose neighbours at +(1,0), +(1,-1) and +(0,-1)
    /// are all present and not yet in a block forms a block, and all four are flagged square4, so
    /// no tile joins two blocks. Tile (2,3) checks (3,3), (3,2) and (2,2). Multiplayer finds none.
    /// </summary>
    List<List<GameObject>> checkSquareForLine(Dictionary<int, List<GameObject>> lineTextureManager, int f)
    {
        List<List<GameObject>> foundLine = new List<List<GameObject>>();
        if(GameManager.instance.playMode == PlayMode.MULTIPLAY)
        {
            //do not found any square
            return foundLine;
        }
         
        List<GameObject> block = new List<GameObject>();

        Vector2 top = new Vector2(1, 0);
        Vector2 topRight = new Vector2(1, -1);
        Vector2 topLeft = new Vector2(0, -1);
        for (int i = 0; i < lineTextureManager[f].Count; i++)
        {

            Line_texture Lt = lineTextureManager[f][i].GetComponent<Line_texture>();

            if (Lt.square4 == true) continue;
            Line_texture TopLT = checkContansVector(lineTextureManager[f], Lt.gridpos + top);
            Line_texture TopRightLT = checkContansVector(lineTextureManager[f], Lt.gridpos + topRight);
            Line_texture TopLeftLT = checkContansVector(lineTextureManager[f], Lt.gridpos + topLeft);


            if (TopLT != null && TopRightLT != null && TopLeftLT != null)
            {

                Lt.square4 = true;
                TopLT.square4 = true;
                TopRightLT.square4 = true;
                TopLeftLT.square4 = true;
                block.Add(Lt.gameObject);
                block.Add(TopLT.gameObject);
                block.Add(TopRightLT.gameObject);
                block.Add(TopLeftLT.gameObject);

                foundLine.Add(block);
                block = new List<GameObject>();

            }

        }
        return foundLine;
    }
    
    /// <summary>
    /// Flags square4 on tiles forming 2x2 blocks, using the same neighbour test as
    /// checkSquareForLine.
    /// </summary>
    protected bool checkSquareForLineBool(Dictionary<int, List<GameObject>> lineTextureManager, int f)
    {
        List<List<GameObject>> foundLine = new List<List<GameObject>>();
        List<GameObject> block = new List<GameObject>();

        Vector2 top = new Vector2(1, 0);
        Vector2 topRight = new Vector2(1, -1);
        Vector2 topLeft = new Vector2(0, -1);
        for (int i = 0; i < lineTextureManager[f].Count; i++)
        {

            Line_texture Lt = lineTextureManager[f][i].GetComponent<Line_texture>();

            if (Lt.square4 == true) continue;
            Line_texture TopLT = checkContansVector(lineTextureManager[f], Lt.gridpos + top);
            Line_texture TopRightLT = checkContansVector(lineTextureManager[f], Lt.gridpos + topRight);
            Line_texture TopLeftLT = checkContansVector(lineTextureManager[f], Lt.gridpos + topLeft);


            if (TopLT != null && TopRightLT != null && TopLeftLT != null)
            {

                Lt.square4 = true;
                TopLT.square4 = true;
                TopRightLT.square4 = true;
                TopLeftLT.square4 = true;
                block.Add(Lt.gameObject);
                block.Add(TopLT.gameObject);
                block.Add(TopRightLT.gameObject);
                block.Add(TopLeftLT.gameObject);

                foundLine.Add(block);
                block = new List<GameObject>();

            }

        }
        return false;
    }

    /// <summary>
    /// Returns the tile at vec, or null when it is absent or already part of a block.
    /// </summary>
    Line_texture checkContansVector(List<GameObject> LineTexture, Vector2 vec)
    {

        for (int i = 0; i < LineTexture.Count; i++)
        {
            if (LineTexture[i].GetComponent<Line_texture>().gridpos == vec)
            {
                return LineTexture[i].GetComponent<Line_texture>().square4 == true ? null : LineTexture[i].GetComponent<Line_texture>();
            }
        }
        return null;
    }

    /// <summary>
    /// Outside multiplayer, tints every 2x2 block among one color's fill tiles translucent red
    /// (alpha 0.3), using the same neighbour offsets. Fills carry no block flag, so one fill can
    /// belong to several blocks.
    /// </summary>
    private void CheckAndFillRed2x2Square(List<fill> Lfill)
    {

        Vector2 top = new Vector2(1, 0);
        Vector2 topRight = new Vector2(1, -1);
        Vector2 topLeft = new Vector2(0, -1);
        Color color = Color.red;
        color.a = 0.3f;
        for (int i = 0; i < Lfill.Count; i++)
        {

            fill F = Lfill[i];

            fill TopLF = checkFillContansVector(Lfill, F.gridpos + top);
            fill TopRightLF = checkFillContansVector(Lfill, F.gridpos + topRight);
            fill TopLeftLF = checkFillContansVector(Lfill, F.gridpos + topLeft);


            if (TopLF != null && TopRightLF != null && TopLeftLF != null)
            {
                if (GameManager.instance.playMode != PlayMode.MULTIPLAY)
                {
                    F.GetComponent<SpriteRenderer>().color = color;
                    TopLF.GetComponent<SpriteRenderer>().color = color;
                    TopRightLF.GetComponent<SpriteRenderer>().color = color;
                    TopLeftLF.GetComponent<SpriteRenderer>().color = color;
                }

            }

        }
    }

    /// <summary>
    /// Returns the first fill at vec, or null.
    /// </summary>
    fill checkFillContansVector(List<fill> Lfill, Vector2 vec)
    {

        for (int i = 0; i < Lfill.Count; i++)
        {
            if (Lfill[i].gridpos == vec)
            {
                return Lfill[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Maps one hex digit, ignoring case. 0-9 and A-E are matched, and any other character, 'F'
    /// included, yields 15.
    /// </summary>
    private int HexToInt(char hexChar)
    {
        var hex = hexChar.ToString().ToUpper();
        switch (hex)
        {
            case "0": return 0;
            case "1": return 1;
            case "2": return 2;
            case "3": return 3;
            case "4": return 4;
            case "5": return 5;
            case "6": return 6;
            case "7": return 7;
            case "8": return 8;
            case "9": return 9;
            case "A": return 10;
            case "B": return 11;
            case "C": return 12;
            case "D": return 13;
            case "E": return 14;

            default: return 15;


        }

    }

    /// <summary>
    /// Reads a six-digit RRGGBB string with no prefix, each channel computed as (high*16 + low) /
    /// 255. 'FF8000' gives r 1, g 128/255 (about 0.502), b 0 and alpha 1.
    /// </summary>
    protected Color HexToRGB(string cl)
    {
        // Convert to character array
        char[] hex = cl.ToCharArray();
        // Get single value for r, g, b by converting hex to int
        float r = (HexToInt(hex[1]) + HexToInt(hex[0]) * 16f) / 255;
        float g = (HexToInt(hex[3]) + HexToInt(hex[2]) * 16f) / 255;
        float b = (HexToInt(hex[5]) + HexToInt(hex[4]) * 16f) / 255;
        return new Color()
        {
            r = r,
            g = g,
            b = b,
            a = 1
        };

    }
}
