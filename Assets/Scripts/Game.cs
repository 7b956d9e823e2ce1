/*
 * Runs one match screen of a tile game in which players build equations on a square board. Start
 * picks a GameLogic (tutorial, local AI level, or web match loaded on a worker thread), loads
 * textures and works out layout sizes, which it writes into Ficha's static fields. Update turns
 * mouse input into tile drags, board scrolling and double-click zoom, moving rack tiles between
 * the 5x2 rack grid and the tablero array. OnGUI redraws everything each frame and offers Play,
 * Pass, Swap, Clear and Shuffle. Play, Pass and Swap start worker threads that report back through
 * flags (loading, logica.refresh, show_error, show_interstitial_ad), which Update and OnGUI
 * consume on the main thread. Chat and rematch requests run as WWW coroutines that read a
 * codigo_error field from a JSON reply.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

[System.Serializable]
public partial class Game : MonoBehaviour
{
    
    /// <summary>
    /// Board cells indexed [x, y] up to maxsize; a null entry is an empty cell. Dropping a tile and
    /// the tutorial animation write tiles into it directly.
    /// </summary>
    public Ficha[,] tablero;
    /// <summary>
    /// Board side in cells. Start divides the board's pixel width by it, so a 1080-pixel-wide board
    /// gives 1080 / 15 = 72 pixels per cell.
    /// </summary>
    public int maxsize = 15;
    public Texture tex_tablero;

    public Texture tex_h1;

    public Texture tito_win;

    public Texture tito_lose;

    public Texture tito_tut;

    public Texture tito_think;

    public Texture mou_win;

    public Texture mou_think;
    
    public Rect rect_tablero;

    public Rect rect_cajita;

    public Rect rect_end;

    /// <summary>
    /// The player's rack of 10 slots; a null slot holds no tile. Each tile's status decides where
    /// it lives: colocada on the board, esperando or swapping in the 5x2 rack grid (x 0-4, y 0-1),
    /// flotando in screen pixels under the finger.
    /// </summary>
    public Ficha[] fichas_disponibles;

    /// <summary>
    /// Target tiles shown only in the tutorial level. Start sets it to an empty array, so the loops
    /// over it do nothing until something fills it.
    /// </summary>
    public Ficha[] fichas_hint;

    public bool dragging;

    /// <summary>
    /// Reused scratch value: the press position in screen pixels, then the board cell or rack slot
    /// on a drop, and the offset base in OnDoubleClick.
    /// </summary>
    public int dragStartX;

    public int dragStartY;

    public Ficha fichaDrag;

    /// <summary>
    /// Share of the board width given to the rack. At 0.5, five rack tiles and their gaps fill half
    /// the square's width.
    /// </summary>
    public float fichero_w = 0.5f;

    /// <summary>
    /// Written by worker threads and LoadTablero. While true, the subtitle shows "Loading..." and
    /// OnGUI draws no action buttons.
    /// </summary>
    private bool loading;

    public bool show_error;

    /// <summary>
    /// Time of the last error. OnGUI keeps the error subtitle up for 4 seconds after it.
    /// </summary>
    public float error_time;

    /// <summary>
    /// Last result code from post, pass or swap; 0 means success. Any other value is turned into an
    /// "error_code_" plus number lookup for the message.
    /// </summary>
    public int response = -1;
    
    /// <summary>
    /// OnGUI drops to the low frame rate only once more than a second has passed since this time.
    /// </summary>
    public float last_reload;

    /// <summary>
    /// Gates both dropping a tile onto the board and the set of action buttons shown.
    /// </summary>
    public bool mi_turno;

    /// <summary>
    /// Shown in the tile counter. The "You scored points" line is only added while it is below 68.
    /// </summary>
    public int num_fichas;

    public int id_partida;

    /// <summary>
    /// Swap mode: a tap toggles a rack tile between esperando and swapping instead of starting a
    /// drag.
    /// </summary>
    public bool swapping;

    /// <summary>
    /// Makes the ad-height check in OnGUI run once per scene.
    /// </summary>
    public bool ad_checked;

    public Vector2 chatScrollPosition = new Vector2();

    private Rect chatWindowRect;

    private Rect resignWindowRect;

    private string chatstring = String.Empty;

    /// <summary>
    /// Cleared by OnGUI whenever the chat window is closed, so the next opening reloads the
    /// messages.
    /// </summary>
    private bool chatloaded;
    
    /// <summary>
    /// Last parsed chat_load reply. ChatWindow lists its "chats" entries.
    /// </summary>
    private Hashtable chatResponse;

    /// <summary>
    /// Drives the loading spinner in the chat window. Both sendChat and chatLoad set it.
    /// </summary>
    private bool sendingchat;
    
    public GUIStyle gamestyle;

    public GUIStyle nullstyle;
    
    /// <summary>
    /// Pixel offset of the zoomed board inside its scroll view. OnDoubleClick resets it to zero
    /// when the zoom returns to scale 1.
    /// </summary>
    public Vector2 scroll;

    public bool scrolling;

    /// <summary>
    /// Press position plus the scroll at that moment, so scroll = start - current. For example, a
    /// start of 100 with scroll 0 and a finger now at 60 gives a scroll of 40.
    /// </summary>
    public float scrollStartX;

    public float scrollStartY;

    /// <summary>
    /// Time of the last release on the board; -1 means no pending first click.
    /// </summary>
    public float doubleClickStart = -1;

    /// <summary>
    /// Set for 0.4 seconds by lockClicks after a double click, so the next release cannot count as
    /// the start of another one.
    /// </summary>
    public bool disableClicks;

    /// <summary>
    /// When true, the first tile dropped on a phone at scale 1 zooms the board once.
    /// </summary>
    public bool auto_zoom;

    /// <summary>
    /// Static, so the mode chosen before this scene loads is still set when Start runs.
    /// </summary>
    public static bool is_single_player = true;

    public GameLogic logica;

    /// <summary>
    /// Preview from the last fakePost. While it is non-null, OnGUI draws each formula's value next
    /// to the board; clearTiles sets it back to null.
    /// </summary>
    public GameLogic.FormulaResult[] formulaResult;

    /// <summary>
    /// Floating-message state. points_type 0 draws a wobbling label inside the board's scroll view
    /// at points_rect; type 1 draws a speech bubble with points_texture. Either kind lasts 3
    /// seconds from points_time.
    /// </summary>
    bool points_is_anim;
    
    string points_anim = String.Empty;

    float points_time;

    float points_max_x;

    float points_min_y;

    Rect points_rect;

    /// <summary>
    /// When false, the type 0 label keeps its x instead of wobbling sideways.
    /// </summary>
    bool points_float_anim = true;

    int points_type;

    Texture points_texture;

    private GUIStyle points_style;

    /// <summary>
    /// Help bubble start time. Update clears help_exists 8 seconds later, and OnGUI fades the
    /// bubble out after 6.5 seconds.
    /// </summary>
    private float help_time;

    private string help_text;

    private bool help_exists;

    private bool uncop;

    /// <summary>
    /// The previous frame's logica.estado. OnGUI compares against it so the end-of-game bookkeeping
    /// runs once, on the frame estado becomes 10.
    /// </summary>
    private int last_estado;

    /// <summary>
    /// Set at the end of a single-player game. OnGUI then offers Continue to the winner and Rematch
    /// otherwise.
    /// </summary>
    private int winner;

    /// <summary>
    /// Rack tile that the tutorial animation moves onto the first hint cell, in screen pixels from
    /// start to end.
    /// </summary>
    private Ficha ficha_tutorial;

    private float tutorial_x_start;

    private float tutorial_y_start;

    private float tutorial_x_end;

    private float tutorial_y_end;

    /// <summary>
    /// Cleared once the tutorial hints are all matched, so the "Now hit Play" prompt appears only
    /// once.
    /// </summary>
    private bool tutorial_first_turn = true;

    /// <summary>
    /// Makes the Play button pulse until it is pressed.
    /// </summary>
    private bool tutorial_play_anim = false;

    /// <summary>
    /// Copy of Time.time refreshed each frame. The methods started on worker threads (playRow,
    /// loadPassTurn) read this copy rather than Time.time.
    /// </summary>
    private float currentTime;

    /// <summary>
    /// Timing for the "Waiting for" bubble after the local player's move. waiting_for_showed stays
    /// true until LoadTablero resets it for the next board.
    /// </summary>
    private float waiting_for_start;

    private bool waiting_for_started;

    private bool waiting_for_showed;

    /// <summary>
    /// Screen height over width, for example 1920 / 1080 = 1.78. At 1.5 or more the Styles title
    /// bar is used; narrower screens get inline Skip, Back and Chat buttons.
    /// </summary>
    float ratio;

    /// <summary>
    /// Set by worker threads and consumed by Update, which shows the interstitial on the main
    /// thread.
    /// </summary>
    bool show_interstitial_ad;

    // Use this for initialization
    public virtual void Start()
    {
        currentTime = Time.time;

        // Adding 0f makes both operands float, so the division is not an integer division.
        ratio = (Screen.height + 0f) / (Screen.width + 0f);

        if (is_single_player)
        {
            int index, bullets, number_pts;
            // Level 0 is the tutorial; every other level plays against the local AI.
            if (SingleGameIsland.currentLevel == 0)
            {
                logica = new GameLogicTutorial();
            }  
            else 
            {
                index = SingleGameIsland.currentLevel;
                // Worked example: level 7 gives 7 / 5 = 1 bullet and 1 * 2 + 7 % 5 = 4 points.
                // Level 23 gives 4 bullets, capped to 3, and 3 * 2 + 3 = 9 points.
                bullets = Mathf.FloorToInt(index / 5);
                if (bullets > 3) bullets = 3;
                number_pts = bullets * 2 + (index % 5);
                logica = new GameLogicLocal(bullets, number_pts);
            }
            logica.alias1 = LocaleManager.getLiteral("Player 1 you");
            logica.alias2 = LocaleManager.getLiteral("Player 2 AI");
        }
        else
        {
            // Stays true until startLogicaWeb finishes loading on its thread, which keeps the
            // action buttons hidden.
            loading = true;
            logica = new GameLogicWeb(WebSystem.id_partida, WebSystem.id_usuario);
            System.Threading.Thread thread = new System.Threading.Thread(startLogicaWeb);
            thread.Start();
        }

        fichas_hint = new Ficha[0];

        Globals.Init();
        Globals.setHighFrameRate();
        // Scale 1 means the whole board fits unzoomed. OnDoubleClick switches between this and
        // Ficha.fixed_scale.
        Ficha.scale = 1;
        scroll = new Vector2(0, 0);
        mobileIntegration.trackPageView("Game");
        gamestyle = new GUIStyle();

        gamestyle.normal.background = (Texture2D)Resources.Load("Textures/headchat", typeof(Texture2D));

        gamestyle.margin.bottom = ((int)(3*Styles.wpy));
        gamestyle.margin.top = ((int)(3*Styles.wpy));
        gamestyle.padding.top = ((int)(2*Styles.wpy));
        gamestyle.padding.bottom = ((int)(2*Styles.wpy));
        gamestyle.padding.left = ((int)(2*Styles.wpy));
        gamestyle.padding.right = ((int)(2*Styles.wpy));
        Styles.getGUIStyleH1();
        
        nullstyle = new GUIStyle();

        points_style = new GUIStyle();
        points_style.font = (Font)Resources.Load("Fonts/BRLNSR_" + Styles.font_sizes[Styles.screen_size][2]);
        points_style.alignment = TextAnchor.MiddleCenter;
        points_style.normal.textColor = Color.white;
        points_style.wordWrap = true;

        // Ten slots, matching the 5-by-2 rack grid that retornarFichaAHueco and shuffleTiles lay
        // out.
        fichas_disponibles = new Ficha[10];
        tex_h1 = ((Texture2D)Resources.Load("Textures/h1",typeof(Texture2D)));

        // Face textures: digits 0-9 at their own indices, then the operator, equals and blank
        // faces at 10-15.
        Ficha.tex_fichas = new Texture[16];
        Ficha.tex_fichas[0] = ((Texture2D)Resources.Load("Textures/fitxa_512_0",typeof(Texture2D)));
        Ficha.tex_fichas[1] = ((Texture2D)Resources.Load("Textures/fitxa_512_1",typeof(Texture2D)));
        Ficha.tex_fichas[2] = ((Texture2D)Resources.Load("Textures/fitxa_512_2",typeof(Texture2D)));
        Ficha.tex_fichas[3] = ((Texture2D)Resources.Load("Textures/fitxa_512_3",typeof(Texture2D)));
        Ficha.tex_fichas[4] = ((Texture2D)Resources.Load("Textures/fitxa_512_4",typeof(Texture2D)));
        Ficha.tex_fichas[5] = ((Texture2D)Resources.Load("Textures/fitxa_512_5",typeof(Texture2D)));
        Ficha.tex_fichas[6] = ((Texture2D)Resources.Load("Textures/fitxa_512_6",typeof(Texture2D)));
        Ficha.tex_fichas[7] = ((Texture2D)Resources.Load("Textures/fitxa_512_7",typeof(Texture2D)));
        Ficha.tex_fichas[8] = ((Texture2D)Resources.Load("Textures/fitxa_512_8",typeof(Texture2D)));
        Ficha.tex_fichas[9] = ((Texture2D)Resources.Load("Textures/fitxa_512_9",typeof(Texture2D)));
        Ficha.tex_fichas[10] = ((Texture2D)Resources.Load("Textures/fitxa_512_+",typeof(Texture2D)));
        Ficha.tex_fichas[11] = ((Texture2D)Resources.Load("Textures/fitxa_512_-",typeof(Texture2D)));
        Ficha.tex_fichas[12] = ((Texture2D)Resources.Load("Textures/fitxa_512_x",typeof(Texture2D)));
        Ficha.tex_fichas[13] = ((Texture2D)Resources.Load("Textures/fitxa_512_entre",typeof(Texture2D)));
        Ficha.tex_fichas[14] = ((Texture2D)Resources.Load("Textures/fitxa_512_igual",typeof(Texture2D)));
        Ficha.tex_fichas[15] = ((Texture2D)Resources.Load("Textures/fitxa_512_blanca",typeof(Texture2D)));
        tex_tablero = ((Texture2D)Resources.Load("Textures/tablero",typeof(Texture2D)));

        // The board is a square sized to the shorter screen side.
        Ficha.main_w = Mathf.Min(Screen.width, Screen.height);
        Ficha.bw = Ficha.main_w / maxsize;
        Ficha.sep = 0;

        // Rack slot size. On a 1080-pixel square: floor(540 / 5.2) = 103, and sep2 = (540 - 5 *
        // 103) / 6, about 4.2. Five tiles plus six gaps then fill exactly half the width.
        Ficha.bw2 = Mathf.Floor(Ficha.main_w * fichero_w / 5.2f);
        Ficha.sep2 = (Ficha.main_w * fichero_w - 5 * Ficha.bw2) / 6;

        Ficha.tablero_top = Styles.getTitleHeight() / 2;

        // Provisional rack top, two slot heights above the screen bottom. OnGUI moves it under the
        // board once the real layout is known.
        Ficha.fichero_top = Screen.height - 2 * (Ficha.bw2 + Ficha.sep2);
        Ficha.tablero_left = 0;
        // Lite builds raise the rack by 48 pixels.
        if (Globals.isLite) Ficha.fichero_top -= 48;
        float padding = 1 - fichero_w;

        rect_tablero = new Rect(0, Ficha.tablero_top, Ficha.main_w, Ficha.main_w);
        rect_cajita = new Rect(0, Ficha.fichero_top, Ficha.main_w * fichero_w, (Ficha.bw2 + Ficha.sep2) * 2);
        rect_end = new Rect(Screen.width * 0.1f, 0, Screen.width * 0.8f, 100);

        float h = Ficha.main_w * (padding - 0.02f) / 3;
        float h2 = (Ficha.main_w * padding - h * 3) / 4;

        Styles.show_chat = false;
        // Chat window in Styles' scaled units; with a menu bar its top edge moves down by 36
        // units.
        chatWindowRect = new Rect(Styles.wpx * 125, Styles.wpy * 40, Styles.wpx * 350, Styles.wpy * 518);
        if (Globals.has_menu_bar) chatWindowRect.yMin += Styles.wpy * 36;
        resignWindowRect = new Rect(Styles.wpx * 100, Styles.wpy * 300, Styles.wpx * 270, Styles.wpy * 200);

        formulaResult = null;

        // LoadTablero has to run before the tutorial search below, because that search reads
        // fichas_hint[0] and the rack that LoadTablero fills. An online board is built in Update
        // once the worker thread has loaded it.
        if (is_single_player) LoadTablero();

        if (is_single_player && SingleGameIsland.currentLevel == 0)
        {
            // Picks a rack tile of the first hint's type. With several matches, the last one in
            // the rack wins, since the loop does not stop.
            for (int i = 0; i < fichas_disponibles.Length; i++)
            {
                if (fichas_disponibles[i] != null && fichas_disponibles[i].tipo == fichas_hint[0].tipo) ficha_tutorial = fichas_disponibles[i];
            }

            // iTween calls the three tutorialShow methods by name on this object: after a 2-second
            // delay, 4 seconds of values from 0 to 1 with ease-out.
            iTween.ValueTo(gameObject, new Hashtable { { "from", 0f }, { "to", 1f }, { "onstart", "tutorialShowStart" }, { "onupdate", "tutorialShowUpdate" }, { "oncomplete", "tutorialShowComplete" }, { "time", 4 }, { "delay", 2 }, { "easetype", "easeOutQuad" } });
        }

        mobileIntegration.showInterstitial();
    }

    public virtual void tutorialShowStart()
    {
        // Refreshes both rects before reading them. The hint's rect is board-relative, so it is
        // shifted by the board origin below.
        ficha_tutorial.getRect();
        fichas_hint[0].getRect();

        // Start and end are cell centres: the rack tile's centre and the hint cell's centre in
        // screen pixels.
        tutorial_x_start = ficha_tutorial.rect.x + Ficha.bw2 / 2;
        tutorial_y_start = ficha_tutorial.rect.y + Ficha.bw2 / 2;
        tutorial_x_end = fichas_hint[0].rect.x;
        tutorial_y_end = fichas_hint[0].rect.y;

        // While flotando, x and y are screen pixels, and tutorialShowUpdate moves the tile through
        // them.
        ficha_tutorial.setStatus(StatusType.flotando);

        tutorial_x_end += rect_tablero.x + Ficha.bw / 2;
        tutorial_y_end += rect_tablero.y + Ficha.bw / 2;
    }

    public virtual void tutorialShowComplete()
    {
        // Turns the tile back into cell coordinates and places it on the board, as a drop would.
        // No fakePost preview is made here.
        ficha_tutorial.x = fichas_hint[0].x;
        ficha_tutorial.y = fichas_hint[0].y;

        ficha_tutorial.setStatus(StatusType.colocada);
        tablero[ficha_tutorial.x, ficha_tutorial.y] = ficha_tutorial;
    }

    public virtual void tutorialShowUpdate(float size)
    {
        // Straight interpolation: at size 0.5 the tile sits halfway between start and end, eased
        // by the tween.
        ficha_tutorial.x = (int)((tutorial_x_end - tutorial_x_start) * size + tutorial_x_start);
        ficha_tutorial.y = (int)((tutorial_y_end - tutorial_y_start) * size + tutorial_y_start);
    }

    /// <summary>
    /// Runs on a worker thread started by Start or refreshGame.
    /// </summary>
    public virtual void startLogicaWeb()
    {
        logica.loadTablero();
        loading = false;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        currentTime = Time.time;
        if (logica.refresh)
        {
            // The flag is cleared first, so each refresh raised by a worker thread rebuilds the
            // board only once.
            logica.refresh = false;
            LoadTablero();
        }
        // The Android back key leaves the match: single player goes to the island map, online to
        // the game list.
        if (RuntimePlatform.Android == Application.platform && Input.GetKeyUp(KeyCode.Escape))
        {
            if (is_single_player) Application.LoadLevel("SingleGameIsland");
            else Application.LoadLevel("GameList");
        }
        else 
        {
            if (Input.GetMouseButtonDown(0))
            {
                Globals.setHighFrameRate();

                Vector2 p;
                int i;
                dragStartX = (int)Input.mousePosition.x;
                dragStartY = (int)(Screen.height - Input.mousePosition.y);

                p = new Vector2(0, 0);

                // Hit test against every rack tile. Placed tiles have rects in board space, so the
                // press is shifted into the scrolled board; the others compare in screen pixels.
                for (i = 0; i < (fichas_disponibles).Length; i++)
                {
                    if (fichas_disponibles[i] != null)
                    {
                        if (fichas_disponibles[i].status == StatusType.colocada)
                        {
                            p.x = dragStartX - rect_tablero.xMin + scroll.x;
                            p.y = dragStartY - rect_tablero.yMin + scroll.y;
                        }
                        else
                        {
                            p.x = dragStartX;
                            p.y = dragStartY;
                        }

                        if (fichas_disponibles[i].rect.Contains(p))
                        {
                            if (swapping)
                            {
                                // In swap mode a tap only toggles whether the tile is marked for
                                // swapping.
                                if (fichas_disponibles[i].status == StatusType.swapping) fichas_disponibles[i].status = StatusType.esperando;
                                else fichas_disponibles[i].status = StatusType.swapping;
                            }
                            else
                            {
                                // Starts a drag. A failed drop later restores status_prev and
                                // returnPrev, which put the tile back where it was picked up.
                                fichaDrag = fichas_disponibles[i];
                                dragging = true;
                                fichaDrag.setStatus(StatusType.flotando);
                                fichaDrag.x = (int)Input.mousePosition.x;
                                fichaDrag.y = (int)(Screen.height - Input.mousePosition.y);
                            }
                        }
                    }
                }
                // A press on the zoomed board that did not pick up a tile starts scrolling
                // instead.
                if (!dragging && Ficha.scale != 1 && rect_tablero.Contains(new Vector2(dragStartX, dragStartY)))
                {
                    scrolling = true;
                    scrollStartX = dragStartX + scroll.x;
                    scrollStartY = dragStartY + scroll.y;
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                Globals.setLowFrameRate();
                if (!disableClicks)
                {
                    // Double click: a second release within 0.4 seconds of a first one on the
                    // board. A first at t = 10.0 and a second at t = 10.3 toggle the zoom.
                    // lockClicks then ignores releases for 0.4 seconds.
                    if (!(doubleClickStart <= 0) && !(Time.time - doubleClickStart >= 0.4f))
                    {
                        OnDoubleClick();
                        doubleClickStart = -1;
                        StartCoroutine(lockClicks());
                    } 
                    else
                    {
                        dragStartX = (int)Input.mousePosition.x;
                        dragStartY = (int)(Screen.height - Input.mousePosition.y);
                        // Only releases on the board can start a double click.
                        if (rect_tablero.Contains(new Vector2(dragStartX, dragStartY)))  doubleClickStart = Time.time;
                    }
                }
            }
            if (scrolling)
            {
                dragStartX = (int)Input.mousePosition.x;
                dragStartY = (int)(Screen.height - Input.mousePosition.y);
                if (Input.GetMouseButton(0))
                {
                    scroll.y = -(dragStartY - scrollStartY);
                    scroll.x = -(dragStartX - scrollStartX);
                }
                else
                {
                    scrolling = false;
                }
            }
            // While held, the tile follows the finger in screen pixels; on release it is dropped.
            if (dragging)
            {
                int ix, iy;
                bool flag;

                ix = (int)Input.mousePosition.x;
                iy = (int)(Screen.height - Input.mousePosition.y);
                if (Input.GetMouseButton(0))
                {
                    fichaDrag.x = ix;
                    fichaDrag.y = iy;
                }
                else
                {
                    dragging = false;

                    // Tiles may be placed on the board only during the player's own turn;
                    // otherwise the drop falls to the rack or reverts.
                    if(rect_tablero.Contains(new Vector2(ix, iy)) && mi_turno)
                    {
                        // Pixel to cell: (offset in board + scroll) / scale / cell size. With bw
                        // 72, scale 2, offset 300 and scroll 200: 500 / 2 / 72 = 3.47, so cell 3.
                        dragStartX = (int)Mathf.Floor((ix - rect_tablero.xMin + scroll.x) / Ficha.scale / (Ficha.bw + Ficha.sep));
                        dragStartY = (int)Mathf.Floor((iy - rect_tablero.yMin + scroll.y) / Ficha.scale / (Ficha.bw + Ficha.sep));
                        // An occupied cell rejects the drop, and the tile goes back to where it
                        // came from.
                        if (tablero[dragStartX, dragStartY] != null)
                        {
                            fichaDrag.setStatus(fichaDrag.status_prev);
                            fichaDrag.returnPrev();
                        }
                        else
                        {
                            // A tile moved from one board cell to another clears its old cell
                            // first, so it is not listed twice in tablero.
                            if (fichaDrag.status_prev == StatusType.colocada) tablero[fichaDrag.x_prev, fichaDrag.y_prev] = null;
                            fichaDrag.setStatus(StatusType.colocada);
                            fichaDrag.x = dragStartX;
                            fichaDrag.y = dragStartY;
                            tablero[fichaDrag.x, fichaDrag.y] = fichaDrag;
                            if (Ficha.scale == 1 && !mobileIntegration.isTablet() && auto_zoom)
                            {
                                OnDoubleClick();
                                auto_zoom = false;
                            }

                            // Recomputes the formula preview after every change to the placed
                            // tiles.
                            doFakePost();

                            if (is_single_player && SingleGameIsland.currentLevel == 0 && tutorial_first_turn)
                            {
                                flag = false;
                                Ficha.first_hint = true;
                                // flag stays false only if every hint cell holds a tile of the
                                // hint's type. The tutorial then prompts the player to press Play.
                                for (int i = 0; i < (fichas_hint).Length; i++)
                                {
                                    if (tablero[fichas_hint[i].x, fichas_hint[i].y] == null) flag = true;
                                    else if (fichas_hint[i].tipo != tablero[fichas_hint[i].x, fichas_hint[i].y].tipo) flag = true;
                                }


                                if (!flag)
                                {
                                    show_error = true;
                                    error_time = Time.time;
                                    points_anim = LocaleManager.getLiteral("Now hit Play");
                                    points_time = Time.time;
                                    points_is_anim = true;
                                    points_type = 1;
                                    points_texture = tito_win;
                                    tutorial_first_turn = false;
                                    tutorial_play_anim = true;
                                }

                            }
                        }
                    }
                    else if(rect_cajita.Contains(new Vector2(ix, iy)))
                    {
                        // Pixel to rack slot: with bw2 103 and sep2 about 4, each slot spans about
                        // 107 pixels, so an x offset of 250 gives column 2.
                        dragStartX = (int)Mathf.Floor((ix - rect_cajita.xMin) / (Ficha.bw2 + Ficha.sep2));
                        dragStartY = (int)Mathf.Floor((iy - rect_cajita.yMin) / (Ficha.bw2 + Ficha.sep2));
                        // Anything outside the 5x2 grid, such as the gap to the right of the rack,
                        // reverts the tile.
                        if (dragStartX >= 0 && dragStartX < 5 && dragStartY >= 0 && dragStartY < 2)
                        {
                            retornarFichaAHueco(fichaDrag, dragStartX, dragStartY);
                        }
                        else
                        {
                            fichaDrag.setStatus(fichaDrag.status_prev);
                            fichaDrag.returnPrev();
                        }
                        doFakePost();
                    }
                    else
                    {
                        // A drop outside both the board and the rack reverts the tile.
                        fichaDrag.setStatus(fichaDrag.status_prev);
                        fichaDrag.returnPrev();
                    }
                }
            }

            float timer = 0;

            if (points_is_anim)
            {
                // The floating message expires 3 seconds after points_time. OnGUI fades it over
                // the last 1.5 seconds.
                timer = Time.time - points_time;
                if (!(timer <= 3)) points_is_anim = false;
            }
            if (help_exists)
            {
                timer = Time.time - help_time;
                if (!(timer <= 8f)) help_exists = false;
            }

            if (show_interstitial_ad)
            {
                mobileIntegration.showInterstitial();
                show_interstitial_ad = false;
            }
        }
    }

    public virtual IEnumerator  lockClicks()
    {
        disableClicks = true;
        yield return new WaitForSeconds(0.4f);
        disableClicks = false;
    }

    /// <summary>
    /// Toggles the zoom. The scroll is chosen so the tapped point ends up near the middle of the
    /// view. With fixed_scale 2, a 1080-wide board and a tap at x 700: 700 - 270 = 430, and 430 * 2
    /// = 860 scroll. The tap, now at 1400, sits 540 pixels in, at the centre.
    /// </summary>
    public virtual void OnDoubleClick()
    {
        if (Ficha.scale == 1)
        {
            Ficha.scale = Ficha.fixed_scale;
            dragStartX = (int)(Input.mousePosition.x - rect_tablero.width / 2 / Ficha.fixed_scale);
            dragStartY = (int)(Screen.height - Input.mousePosition.y - rect_tablero.yMin - rect_tablero.height / 2 / Ficha.fixed_scale);
            scroll.x = dragStartX * Ficha.fixed_scale;
            scroll.y = dragStartY * Ficha.fixed_scale;
        }
        else
        {
            Ficha.scale = 1;
            scroll.x = 0;
            scroll.y = 0;
        }
    }

    /// <summary>
    /// Puts f into rack slot (xdest, ydest). If a waiting tile already holds that slot, f takes the
    /// first free slot instead, scanning columns left to right and the top row before the bottom.
    /// If no slot is free, f reverts.
    /// </summary>
    public virtual void retornarFichaAHueco(Ficha f, int xdest, int ydest)
    {
        bool[,] hueco = (bool[,])(System.Array.CreateInstance(typeof(bool), new int[] { 5, 2 }));

        int ivacio = -1;
        int idrag = -1;
        int i;

        for (i = 0; i < 5; i++)
        {
            hueco[i, 0] = false;
            hueco[i, 1] = false;
        }

        // Only esperando tiles count as holding a slot. Tiles marked for swapping are not counted.
        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.esperando)
                {
                    if (fichas_disponibles[i].x == xdest && fichas_disponibles[i].y == ydest) idrag = i;

                    hueco[fichas_disponibles[i].x, fichas_disponibles[i].y] = true;
                }
            } 
            else
            {
                ivacio = i;
            }
        }

        if (idrag != -1)
        {
            int ix = -1;
            int iy = -1;
            for (i = 0; i < 5; i++)
            {
                if (ix == -1)
                {
                    if (!hueco[i, 0])
                    {
                        ix = i;
                        iy = 0;
                    }
                    else if (!hueco[i, 1])
                    {
                        ix = i;
                        iy = 1;
                    }
                }
            }
            
            if (ix != -1)
            {
                // A tile coming from the board empties its board cell, so tablero no longer points
                // at a tile now in the rack.
                if (f.status_prev == StatusType.colocada) tablero[f.x_prev, f.y_prev] = null;
                f.setStatus(StatusType.esperando);
                f.x = ix;
                f.y = iy;
            }
            else
            {
                f.setStatus(f.status_prev);
                f.returnPrev();
            }
        }
        else
        {
            if (f.status_prev == StatusType.colocada) tablero[f.x_prev, f.y_prev] = null;
            f.setStatus(StatusType.esperando);
            f.x = xdest;
            f.y = ydest;
        }
    }

    /// <summary>
    /// GUI.Window callback. The first draw after the window opens starts chatLoad; OnGUI resets
    /// chatloaded while the window is closed.
    /// </summary>
    public virtual void ChatWindow(int winID)
    {
        if (!chatloaded)
        {
            chatloaded = true;
            StartCoroutine("chatLoad", WebSystem.id_partida);
        }
        chatScrollPosition = GUILayout.BeginScrollView(chatScrollPosition, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));

        if (chatResponse != null && chatResponse["chats"] != null)
        {

            int id_escribe = 0;
            int i;
            // The reply's "chats" value is converted to a Hashtable array through the Boo
            // runtime's coercion.
            Hashtable[] chats = (Hashtable[])Boo.Lang.Runtime.RuntimeServices.Coerce(chatResponse["chats"], typeof(Hashtable[]));
            for (i = 0; i < chats.Length; i++)
            {
                int iid_usuario = int.Parse((chats[i]["valores"] as Hashtable)["id_usuario"].ToString());
                // The author's name is printed only when it changes. Three messages in a row from
                // one user share a single heading; any author other than id_usuario1 is shown as
                // alias2.
                if (id_escribe != iid_usuario)
                {
                    id_escribe = iid_usuario;
                    if (iid_usuario == logica.id_usuario1) GUILayout.Label(logica.alias1, Styles.getGUIStyleLabel());
                    else GUILayout.Label(logica.alias2, Styles.getGUIStyleLabel());
                }
                GUILayout.Label((chats[i]["valores"] as Hashtable)["text"].ToString(), Styles.getGUIStyleLabelSmall());
            }
        }      

        if (sendingchat) GUIExtras.Loading();

        GUILayout.EndScrollView();

        GUILayout.Space(Styles.wpy*5);

        chatstring = GUIExtras.InputText(chatstring, false, 62, 1);

        GUILayout.Space(Styles.wpy*5);
        GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true), GUILayout.MaxHeight(Screen.height * 0.05f));
        // Send and Close share one row capped at 5% of the screen height.
        if (GUILayout.Button(LocaleManager.getLiteral("Send"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) StartCoroutine("sendChat", WebSystem.id_partida);

        GUILayout.Space(Styles.wpy*5);
        if (GUILayout.Button(LocaleManager.getLiteral("Close"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) Styles.show_chat = false;
        GUILayout.EndHorizontal();
    }

    public virtual void ResignWindow(int winID)
    {
        GUILayout.BeginHorizontal(gamestyle);
        GUILayout.Label("Resign", Styles.getGUIStyleLabel());
        GUILayout.EndHorizontal();
        GUILayout.Space(Styles.wpy*10);
        GUILayout.Label(LocaleManager.getLiteral("sure to resign"), Styles.getGUIStyleLabelSmall());
        GUILayout.Space(Styles.wpy*30);
        GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true), GUILayout.MaxHeight(Screen.height *0.05f));

        if (GUILayout.Button(LocaleManager.getLiteral("Resign"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
            // Pressing Resign closes the dialog and resigns at once through logica.
            Styles.show_resign = !Styles.show_resign;
            dropPartida(WebSystem.id_partida);
        }
        GUILayout.Space(Styles.wpy*5);
        if (GUILayout.Button(LocaleManager.getLiteral("Cancel"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) Styles.show_resign = false;
        
        GUILayout.EndHorizontal();
    }

    public virtual void OnGUI()
    {
        int i;
        int j;
        Rect rect;
        int length;
        string str = String.Empty;
        int puntos;
        string player = null;
        float f;
        float y;
        float x;
        float timer;
        Thread thread = null;
        // estado 10 is the finished game. Comparing with last_estado runs this block only on the
        // frame the game ends.
        if (logica.estado == 10 && last_estado != 10)
        {
            if (is_single_player)
            {
                // A single-player win advances and saves the level, but only while levels remain
                // on the map. A tie counts as a loss, since the test is strictly greater.
                if (SingleGameIsland.currentLevel < SingleGameIsland.level_coords.Length)
                {
                    if (logica.puntos1 > logica.puntos2)
                    {
                        winner = logica.id_usuario1;
                        SingleGameIsland.currentLevel++;
                        PlayerPrefs.SetInt("currentLevel", SingleGameIsland.currentLevel);
                        PlayerPrefs.Save();

                        if (WebSystem.is_facebook)
                        {
                            // Facebook posts are made at levels 5, 10, 15 and 20.
                            if (SingleGameIsland.currentLevel == 5) mobileIntegration.autoPost(LocaleManager.getLiteral("Single_player_logro1"));
                            else if (SingleGameIsland.currentLevel == 10) mobileIntegration.autoPost(LocaleManager.getLiteral("Single_player_logro2"));
                            else if (SingleGameIsland.currentLevel == 15) mobileIntegration.autoPost(LocaleManager.getLiteral("Single_player_logro3"));
                            else if (SingleGameIsland.currentLevel == 20) mobileIntegration.autoPost(LocaleManager.getLiteral("Single_player_logro4"));
                        }
                            
                    }
                    else
                    {
                        winner = logica.id_usuario2;
                    }
                }
            }
            else if (WebSystem.is_facebook)
            {
                int id_user = WebSystem.id_usuario;
                // Online, only the local winner posts, naming the beaten opponent's alias.
                if (logica.puntos1 > logica.puntos2 && id_user == logica.id_usuario1) mobileIntegration.autoPost(LocaleManager.getLiteral("I beated user", "user", logica.alias2, "puntos1", string.Empty + logica.puntos1, "puntos2", string.Empty + logica.puntos2));
                else if (logica.puntos2 > logica.puntos1 && id_user == logica.id_usuario2) mobileIntegration.autoPost(LocaleManager.getLiteral("I beated user", "user", logica.alias1, "puntos1", string.Empty + logica.puntos1, "puntos2", string.Empty + logica.puntos2));            
            }

            
        }

        last_estado = logica.estado;

        Styles.loadSkin();

        // Window ids 0 and 1 keep the chat and resign windows apart.
        if (Styles.show_chat) chatWindowRect = GUI.Window(0, chatWindowRect, ChatWindow, string.Empty, Styles.getGUIStyleChat());
        else chatloaded = false;

        if (Styles.show_resign) resignWindowRect = GUI.Window(1, resignWindowRect, ResignWindow, string.Empty, Styles.getGUIStyleResign());

        // Tall screens show the Styles title bar. Its skip flag advances past the tutorial,
        // guarded by uncop so it runs once.
        if (!(ratio < 1.5f) && !InterstitialScene.is_interstitial)
        {
            string nom_usuario = WebSystem.id_usuario != logica.id_usuario1 ? logica.alias1 : logica.alias2;
            bool back_home = false;
            bool back_list = true;
            string list_location = !is_single_player ? "GameList" : "SingleGameIsland";
            bool move_arriba = false;
            bool mostrar_chat = !is_single_player;
            bool skip_nivel = false;
            bool skip_nivel_active = is_single_player;
            if (skip_nivel_active) skip_nivel_active = SingleGameIsland.currentLevel == 0;
            Styles.showTitle(nom_usuario, back_home, back_list, list_location, move_arriba, mostrar_chat, skip_nivel, skip_nivel_active);
            if (Styles.skipped && !uncop) // Si ha skipeado el uncop sirve para que no se vuelva a skipear
            {
                SingleGameIsland.currentLevel++;
                PlayerPrefs.SetInt("currentLevel", SingleGameIsland.currentLevel);
                PlayerPrefs.Save();
                Application.LoadLevel("SingleGameIsland");
                Styles.skipped = false;
                uncop = true;
            }
        }

        // An interstitial replaces the whole match screen, except in the tutorial level.
        if ((!is_single_player || SingleGameIsland.currentLevel > 0) && InterstitialScene.is_interstitial)
        {
            InterstitialScene.showInsterstitial();
            return;
        }

        GUILayout.BeginHorizontal("subtitle");

        // Subtitle priority: loading, then swap mode, then the error, then the result, then the
        // turn message.
        if (loading)
        {
            Styles.showSubTitle(LocaleManager.getLiteral("Loading..."));
        }
        else if (swapping)
        {
            Styles.showSubTitle(LocaleManager.getLiteral("Choose your tiles to swap."));
        }
        else if (show_error)
        {
            // A code with no localized text falls back to the generic incorrect-equation message.
            string error = LocaleManager.getLiteral("error_code_" + response);
            if (error == null) error = LocaleManager.getLiteral("Your equation is incorrect.");
            Styles.showSubTitle(error);
            if (!(Time.time - error_time <= 4)) show_error = false;
        }
        else if (logica.estado == 10)
        {
            Styles.showSubTitle(LocaleManager.getLiteral("Finished game", "winner", string.Empty + ((logica.puntos1 <= logica.puntos2) ? logica.alias2 : logica.alias1)));
        }   
        else if (mi_turno)
        {
            // On your own turn, the opponent's last move is reported. When estado is 1 the
            // opponent is named as alias2, with alias2's last points.
            if (logica.passcount > 0) str += LocaleManager.getLiteral("user_passed", "user", (logica.estado == 1) ? logica.alias2 : logica.alias1);
            else if (logica.puntos1 > 0 || logica.puntos2 > 0) str += LocaleManager.getLiteral("user scored", "user", (logica.estado == 1) ? logica.alias2 : logica.alias1, "points", string.Empty + ((logica.estado == 1) ? logica.lastpoints2 : logica.lastpoints1));
            Styles.showSubTitle(str + LocaleManager.getLiteral("It's your turn."));
        }
        else if (!mi_turno)
        {
            puntos = (logica.estado == 1) ? logica.lastpoints2 : logica.lastpoints1;
            player = (logica.estado == 1) ? logica.alias1 : logica.alias2;
            // The "You passed" and "You scored" notes are shown only until the waiting bubble has
            // been displayed for this board.
            if (!waiting_for_showed && logica.passcount > 0) str += LocaleManager.getLiteral("You passed. ");
            else if (!waiting_for_showed && num_fichas < 68) str += LocaleManager.getLiteral("You scored points. ", "points", string.Empty + puntos);
            Styles.showSubTitle(str + LocaleManager.getLiteral("Waiting for ", "user", (logica.estado == 1) ? logica.alias1 : logica.alias2));
        }


        // The tile counter is a square at the right end of the subtitle row.
        rect = GUILayoutUtility.GetLastRect();
        rect.width = rect.height;
        rect.x = Screen.width - rect.width - 5 * Styles.wpx;
        GUI.Label(rect, (string.Empty + num_fichas), "tilecounter");

        // Narrow screens place Skip, Back and Chat right to left from the counter, each 90 units
        // wide with a step of 95.
        if (!(ratio >= 1.5f))
        {
            GUIStyle boton = null;
            boton = Styles.getGUIStyleButton(ImagePosition.ImageAbove, 0);
            if (!InterstitialScene.is_interstitial)
            {
                if (is_single_player && SingleGameIsland.currentLevel == 0)
                {
                    rect.width = 90 * Styles.wpx;
                    rect.x -= 95 * Styles.wpx;
                    if (GUI.Button(rect, LocaleManager.getLiteral("Skip"), Styles.getGUIStyleButton(ImagePosition.ImageAbove, 0)))
                    {
                        SingleGameIsland.currentLevel++;
                        PlayerPrefs.SetInt("currentLevel", SingleGameIsland.currentLevel);
                        PlayerPrefs.Save();
                        Application.LoadLevel("SingleGameIsland");
                    }
                }
            
                rect.width = 90*Styles.wpx;
                rect.x -= 95 * Styles.wpx;
                if (GUI.Button(rect, LocaleManager.getLiteral("Back"), Styles.getGUIStyleButton(ImagePosition.ImageAbove, 0)))
                {
                    if (GUIExtras.keyboard != null) GUIExtras.keyboard.active = false;
                    Application.LoadLevel(!is_single_player ? "GameList" : "SingleGameIsland");
                    return;
                }
            }

            if (!is_single_player)
            {
                if (Styles.chats_no_leidos != 0) boton.normal.textColor = Color.yellow;

                rect.width = 90*Styles.wpx;
                rect.x -= 95 * Styles.wpx;
                if (GUI.Button(rect, LocaleManager.getLiteral("Chat"), boton))
                {
                    Styles.show_chat = !Styles.show_chat;
                    Styles.chats_no_leidos = 0;
                    return;
                }
            }
            boton.normal.textColor = Color.white;
        }

        GUILayout.EndHorizontal();

        // The board starts just below the subtitle row, whose height varies with the messages
        // shown.
        rect = GUILayoutUtility.GetLastRect();
        rect_tablero.y = rect.yMax;
        Ficha.tablero_top = rect.yMax;

        scroll = GUILayout.BeginScrollView(scroll, nullstyle, nullstyle, GUILayout.Height(Ficha.main_w));

        // The invisible box sets the scroll view's content size to the zoomed board size, which is
        // what makes scrolling possible.
        GUILayout.Box(string.Empty, new GUIStyle(), GUILayout.Height(Ficha.main_w * Ficha.scale), GUILayout.Width(Ficha.main_w * Ficha.scale));

        GUI.DrawTexture(new Rect(0, 0, Ficha.main_w * Ficha.scale, Ficha.main_w * Ficha.scale), tex_tablero);

        if (tablero != null)
        {
            for (i = 0; i < maxsize; i++)
            {
                for (j = 0; j < maxsize; j++)
                {
                    // Tiles flagged es_user are skipped here; the placed rack tiles are drawn by
                    // the loop below.
                    if (tablero[i, j] != null && !tablero[i, j].es_user)
                    {
                        tablero[i, j].drawFicha();
                    }
                }
            }
        }

        if (logica.estado != 10)
        {
            for (i = 0; i < (fichas_disponibles).Length; i++)
            {
                if (fichas_disponibles[i] != null)
                {
                    if (fichas_disponibles[i].status == StatusType.colocada)
                    {
                        fichas_disponibles[i].drawFicha();
                    }
                }
            }
        }

        if (SingleGameIsland.currentLevel == 0)
        {
            Ficha.first_hint = true;
            for (i = 0; i < (fichas_hint).Length; i++)
            {
                // Each hint is drawn only while its target cell is still empty.
                if (tablero[fichas_hint[i].x, fichas_hint[i].y] == null) fichas_hint[i].drawFicha();
            }
        }

        if (formulaResult != null)
        {
            // The preview colours its labels green if the whole move checks out, red with "?" for
            // a formula whose result is -1, and yellow otherwise.
            bool bcorrect = logica.checkCorrectFormulaResult(formulaResult);
            for (i = 0; i < (formulaResult).Length; i++)
            {
                if (formulaResult[i].es_horiz)
                {
                    // The label column for a horizontal formula is endx plus half of count - 1;
                    // endx 4 and count 5 give column 6. The label sits a row above endy, or below
                    // it on row 0.
                    f = formulaResult[i].endx + 0 + (formulaResult[i].count - 1f) / 2;
                    points_rect.x = Ficha.getCoordX(f, points_rect.width / 2 / Ficha.scale);
                    points_rect.y = Ficha.getCoordY(formulaResult[i].endy + (formulaResult[i].endy != 0 ? -1 : 1));
                }
                else
                {
                    f = formulaResult[i].endy + 0 + (formulaResult[i].count - 1f) / 2;
                    points_rect.x = Ficha.getCoordX(formulaResult[i].endx + (formulaResult[i].endx != 0 ? -1 : 1), points_rect.width / 2 / Ficha.scale);
                    points_rect.y = Ficha.getCoordY(f);
                }
                str = formulaResult[i].valor + string.Empty;
                // Values are cut to six characters, so 3.333333 is shown as "3.3333".
                if (str.Length > 6) str = str.Substring(0, 6);
                Color color = new Color();
                if (bcorrect) color = Color.green;
                else if (formulaResult[i].result == -1) color = Color.red;
                else color = Color.yellow;
                shadowLabel(points_style, points_rect, formulaResult[i].result != -1 ? string.Empty + str : "?", color);
            }
            // The move's total points appear half a cell past the end of the last formula,
            // flipping inward at board edge 0 or 14.
            if (bcorrect && logica.lastpoints != -1)
            { 
                i = ((formulaResult).Length - 1);
                if (formulaResult[i].es_horiz)
                {
                    points_rect.x = Ficha.getCoordX(formulaResult[i].endx + (formulaResult[i].endx != 14 ? 0.5f : -0.5f), points_rect.width / 2 / Ficha.scale);
                    points_rect.y = Ficha.getCoordY(formulaResult[i].endy + (formulaResult[i].endy != 0 ? -0.5f : 0.5f));
                }
                else
                {
                    points_rect.x = Ficha.getCoordX(formulaResult[i].endx + (formulaResult[i].endx != 0 ? -0.5f : 0.5f), points_rect.width / 2 / Ficha.scale);
                    points_rect.y = Ficha.getCoordY(formulaResult[i].endy + (formulaResult[i].endy != 14 ? 0.5f : -0.5f));
                }
                shadowLabel(points_style, points_rect, string.Empty + logica.lastpoints, Color.white);
                
            }

        }


        if (points_is_anim && points_type == 0)
        {
            timer = Time.time - points_time;
            // The wobble amplitude (3 - t) shrinks to zero at 3 seconds while the label rises 12
            // units per second.
            if (points_float_anim) points_rect.x = points_max_x + Mathf.Cos(timer * 20) * (3 - timer) * Styles.wpx;
            points_rect.y -= 12 * Styles.wpx * Time.deltaTime;

            if (!(timer <= 1.5f))
            {
                f = (3f - timer) / 1.5f;
                Color nc = GUI.color;
                nc.a = f;
                GUI.color = nc;
            }

            shadowLabel(points_style, points_rect, points_anim, Color.white);

            length = 1;
            Color c = GUI.color;
            c.a = length;
            GUI.color = c;
        }
        

        GUILayout.EndScrollView();

        // rect_tablero becomes the scroll view's on-screen rect, which Update uses for hit tests
        // in the next frame.
        rect_tablero = GUILayoutUtility.GetLastRect();

        if (points_is_anim && points_type == 1)
        {
            timer = Time.time - points_time;
            if (!(timer <= 1.5f))
            {
                y = (3f - timer) / 1.5f;
                Color nc = GUI.color;
                nc.a = y;
                GUI.color = nc;
            }

            GUILayout.BeginArea(new Rect(0, Styles.wpx * 400, Screen.width, Screen.height));
            Styles.showLabelBocadillo(points_anim, points_texture);
            GUILayout.EndArea();

            length = 1;
            Color c = GUI.color;
            c.a = length;
            GUI.color = c;
        }

        if (help_exists)
        {
            float timer2 = Time.time - help_time;
            if (!(timer2 <= 6.5f))
            {
                // The help bubble fades between 6.5 and 8 seconds: at 7.25 the alpha is 0.5.
                x = (8f - timer2) / 1.5f;
                Color nc = GUI.color;
                nc.a = x;
                GUI.color = nc;
            }
            GUILayout.BeginArea(new Rect(0, Styles.wpx * 400, Screen.width, Screen.height));
            Styles.showLabelBocadillo(help_text, tito_tut);
            GUILayout.EndArea();

            length = 1;
            Color c = GUI.color;
            c.a = length;
            GUI.color = c;
        }

        Ficha.tablero_top = rect_tablero.yMax;
        // The rack sits 5 units below the board, and rect_cajita follows it so rack drops hit-test
        // correctly.
        Ficha.fichero_top = Ficha.tablero_top + Styles.wpy * 5;
        rect_cajita.y = Ficha.fichero_top;

        Ficha ficha_flotando = null;
        if (logica.estado != 10)
        {
            for (i = 0; i < (fichas_disponibles).Length; i++)
            {
                if (fichas_disponibles[i] != null)
                {
                    if (fichas_disponibles[i].status == StatusType.flotando)
                    {
                        // The dragged tile is drawn last, at the end of OnGUI, so it stays on top
                        // of the buttons and panels.
                        ficha_flotando = fichas_disponibles[i];
                    }
                    else if (fichas_disponibles[i].status == StatusType.esperando || fichas_disponibles[i].status == StatusType.swapping)
                    {
                        fichas_disponibles[i].drawFicha();
                    }
                }
            }
        }
        else
        {
            // A finished game dims the board with half-transparent black and shows a result
            // picture that works as a button.
            GUI.color = new Color(0, 0, 0, 0.5f);

            GUI.DrawTexture(rect_tablero, tex_tablero);

            GUI.color = new Color(1, 1, 1, 1);
            if (logica.puntos1 > logica.puntos2)
            {
                f = rect_end.width;
                // The picture keeps its aspect ratio: height = texture height * button width /
                // texture width.
                y = tito_win.height * f / tito_win.width;
                rect_end.height = y;
                rect_end.y = Screen.width * 0.2f;
                if (GUI.Button(rect_end, WebSystem.id_usuario != logica.id_usuario1 ? mou_think : tito_win, "rightbutton"))
                {
                    if (is_single_player) Application.LoadLevel("SingleGameIsland");
                    else Application.LoadLevel("GameList");
                }
            }
            else
            {
                f = rect_end.width;
                y = mou_win.height * f / mou_win.width;
                rect_end.height = y;
                rect_end.y = Screen.width * 0.2f;
                // Losing in single player reloads the Game scene, which replays the same level.
                if (GUI.Button(rect_end, WebSystem.id_usuario != logica.id_usuario2 ? tito_lose : mou_win, "rightbutton"))
                {
                    if (is_single_player) Application.LoadLevel("Game");
                    else Application.LoadLevel("GameList");
                }
            }
        }

        if (swapping)
        {
            // Swap mode darkens the board further, to 80% black.
            GUI.color = new Color(0, 0, 0, 0.8f);

            GUI.DrawTexture(rect_tablero, tex_tablero);

            GUI.color = new Color(1, 1, 1, 1);
        }

        GUILayout.Space(Styles.wpy*5);

        GUILayout.BeginHorizontal();
        // The empty box reserves the rack's width, so the buttons and scores sit to its right.
        GUILayout.Box(string.Empty, GUILayout.Height(Ficha.main_w * Ficha.scale), GUILayout.Width(Ficha.main_w * fichero_w));

        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));

        bool hay_ficha_esperando = false;

        GUILayout.BeginHorizontal();
        if (!loading)
        {
            if (mi_turno)
            {
                if (!swapping)
                {
                    // Any tile on the board switches the buttons to Play and Clear; with none
                    // placed they are Pass and Shuffle.
                    for (i = 0; i < (fichas_disponibles).Length; i++)
                    {
                        if (fichas_disponibles[i] != null)
                        {
                            if (fichas_disponibles[i].status == StatusType.colocada)
                            {
                                hay_ficha_esperando = true;
                                break;
                            }
                        }
                    }
                    if (hay_ficha_esperando  )
                    {
                        if (tutorial_play_anim)
                        {
                            // Pulsing grey: sin(8t) * 0.1 + 0.9 runs from 0.8 to 1.0 and is copied
                            // into the red, green and blue channels.
                            float f1 = Mathf.Sin(Time.time * 8) * 0.1f + 0.9f;
                            Color c = GUI.color;
                            c.r = f1;
                            GUI.color = c;

                            float f2 = GUI.color.r;
                            c = GUI.color;
                            c.g = f2;
                            GUI.color = c;

                            float f3 = GUI.color.r;
                            c = GUI.color;
                            c.b = f3;
                            GUI.color = c;

                        }


                        if (GUILayout.Button(LocaleManager.getLiteral("Play go"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                        {
                            tutorial_play_anim = false;
                            // Play runs playRow on a worker thread; its results return through
                            // loading, response and logica.refresh.
                            thread = new Thread(playRow);
                            thread.Start();
                        }

                        GUI.color = Color.white;
                    }
                    else 
                    {
                        // Pass is hidden while the chat window is open.
                        if (!Styles.show_chat && GUILayout.Button(LocaleManager.getLiteral("Pass"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                        {
                        
                            thread = new Thread(loadPassTurn);
                            thread.Start();
                        }
                    }
                    GUILayout.Space(Styles.wpx*3);
                    if (hay_ficha_esperando)
                    {
                        if (GUILayout.Button(LocaleManager.getLiteral("Clear"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                        {
                            clearTiles();
                        }
                    }
                    else
                    {
                        if (GUILayout.Button(LocaleManager.getLiteral("Shuffle"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                        {
                            shuffleTiles();
                        }
                    }
                    GUILayout.Space(Styles.wpx*3);
                    if (GUILayout.Button(LocaleManager.getLiteral("Swap"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                    {
                        // Placed tiles go back to the rack before swap mode starts, so no tile is
                        // left on the board while swapping.
                        clearTiles();
                        swapping = true;
                    }
                }
                else 
                {
                    if (GUILayout.Button(LocaleManager.getLiteral("Swap"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                    {
                        thread = new Thread(swapTiles);
                        thread.Start();
                    }
                    GUILayout.Space(Styles.wpx*3);
                    if (GUILayout.Button(LocaleManager.getLiteral("Cancel"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                    {
                        cancelSwap();
                    }
                    GUILayout.Space(Styles.wpx*3);
                    GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40));
                }
            }
            else
            {   
                if (logica.estado != 10)
                {
                    // When it is not your turn and the game is still on, only Resign is active;
                    // the boxes keep the row's layout.
                    if (GUILayout.Button(LocaleManager.getLiteral("Resign"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)) && !Styles.show_chat)
                        Styles.show_resign = !Styles.show_resign;
    
                    GUILayout.Space(Styles.wpx*3);
                    GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40));
                    GUILayout.Space(Styles.wpx*3);
                    GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40));
                }
                else
                {
                    if (is_single_player)
                    {
                        if (winner == WebSystem.id_usuario)
                        {
                            if (GUILayout.Button(LocaleManager.getLiteral("Continue"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                            {
                                loading = true;
                                Application.LoadLevel("SingleGameIsland");
                            }
                        }
                        else
                        {
                            if (GUILayout.Button(LocaleManager.getLiteral("Rematch"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40)))
                            {
                                loading = true;
                                Application.LoadLevel("Game");
                            }
                        }
                    }
                    else if (GUILayout.Button(LocaleManager.getLiteral("Rematch"), GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40))) StartCoroutine(rematchPartida());
                    GUILayout.Space(Styles.wpx*3);
                    GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40));
                    GUILayout.Space(Styles.wpx*3);
                    
                    GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(Styles.wpy * 40));
                    
                }
            }
        }
        GUILayout.Space(Styles.wpx*3);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        
        GUILayout.BeginVertical();

        GUILayout.Space(Styles.wpx * 3);

        GUILayout.BeginHorizontal("score");
        GUILayout.Label(logica.alias1, "labelbig", GUILayout.MaxWidth(Styles.wpx * 130));
        // Each score line shows the total and the last move, such as "42 (+7)". Negative values
        // carry their own minus sign, such as "42 (-3)".
        GUILayout.Label(logica.puntos1 + " (" + ((logica.lastpoints1 >= 0 ? "+" : string.Empty) + logica.lastpoints1) + ")", "labelbigyellow", GUILayout.ExpandWidth(true));
        GUILayout.EndHorizontal();

        GUILayout.Space(Styles.wpx * 3);

        GUILayout.BeginHorizontal("score");
        GUILayout.Label(logica.alias2, "labelbig", GUILayout.MaxWidth(Styles.wpx * 130));
        GUILayout.Label(logica.puntos2 + " (" + ((logica.lastpoints2 >= 0 ? "+" : string.Empty) + logica.lastpoints2) + ")", "labelbigyellow", GUILayout.ExpandWidth(true));
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
        GUILayout.Space(Styles.wpx * 3);
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        if (!ad_checked)
        {
            if (Globals.isLite)
            {
                rect = GUILayoutUtility.GetLastRect();
                // In lite builds the ad is hidden when it is taller than the space left below the
                // layout.
                float last_top = Screen.height - rect.yMax;
                float ad_height = mobileIntegration.getAdHeight();

                if (ad_height > last_top) 
                {
                    mobileIntegration.hideAd();
                }
            }
            ad_checked = true;
        }

        //Control de espera a mostrar la mano final del otro jugador
        if (logica.estado == 1 || logica.estado == 2)
        {
            // Once per board, after your move, the "Waiting for" bubble shows fully for 3 seconds,
            // fades over the fourth, and is then marked as shown.
            if (!mi_turno && !points_is_anim && !waiting_for_showed)
            {
                if (!waiting_for_started)
                {
                    waiting_for_start = Time.time;
                    waiting_for_started = true;
                }

                float timer2 = Time.time - waiting_for_start;

                if (!(timer2 <= 3))
                {
                    x = 4 - timer2;
                    Color nc = GUI.color;
                    nc.a = x;
                    GUI.color = nc;
                }
                GUILayout.BeginArea(new Rect(0, Styles.wpx * 400, Screen.width, Screen.height));
                Styles.showLabelBocadillo(LocaleManager.getLiteral("Waiting for ", "user", (logica.estado == 1) ? logica.alias1 : logica.alias2), (logica.estado == 1) ? tito_think : mou_think);
                GUILayout.EndArea();

                length = 1;
                Color nc2 = GUI.color;
                nc2.a = length;
                GUI.color = nc2;

                if (!(timer2 < 4))
                {
                    waiting_for_started = false;
                    waiting_for_showed = true;
                }
            }
        }

        if (ficha_flotando != null) ficha_flotando.drawFicha();

        // The frame rate goes back to low once nothing is loading and more than a second has
        // passed since last_reload.
        if(!loading && Time.time - last_reload > 1) Globals.setLowFrameRate();
    }

    /// <summary>
    /// Draws grey copies of the text one unit left, right, above and below, plus one two units
    /// below, then the coloured text at the original spot. rect is a struct, so the caller's rect
    /// is unchanged, but style keeps the final text colour.
    /// </summary>
    public virtual void shadowLabel(GUIStyle style, Rect rect, string text, Color color)
    {
        style.normal.textColor = Color.grey;
        rect.x -= Styles.wpx*1;
        GUI.Label(rect, text, style);
        rect.x += 2 * Styles.wpx*1;
        GUI.Label(rect, text, style);
        rect.x -= Styles.wpx*1;
        rect.y -= Styles.wpy*1;
        GUI.Label(rect, text, style);
        rect.y += 2 * Styles.wpy*1;
        GUI.Label(rect, text, style);
        rect.y += Styles.wpy*1;
        GUI.Label(rect, text, style);

        style.normal.textColor = color;
        rect.y -= 2 * Styles.wpy*1;
        GUI.Label(rect, text, style);
    }

    /// <summary>
    /// Leaves swap mode and returns every marked tile to its rack slot unchanged.
    /// </summary>
    public virtual void cancelSwap()
    {
        int i;
        swapping = false;

        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.swapping) fichas_disponibles[i].status = StatusType.esperando;
                
            }
        }
    }

    public virtual void clearTiles()
    {
        int i;
        formulaResult = null;

        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.colocada)
                {
                    // Marking the tile as coming from the board lets retornarFichaAHueco empty its
                    // cell. Each tile then aims for slot (0,0), or the first free slot if that is
                    // taken.
                    fichas_disponibles[i].status_prev = StatusType.colocada;
                    fichas_disponibles[i].x_prev = fichas_disponibles[i].x;
                    fichas_disponibles[i].y_prev = fichas_disponibles[i].y;
                    retornarFichaAHueco(fichas_disponibles[i], 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Walks from the end and swaps each element with a random earlier one. Random.Range with int
    /// bounds excludes the upper bound, so n runs from 0 to i - 1.
    /// </summary>
    public static void RandomizeBuiltinArray(object[] arr) 
    {
        for (int i = arr.Length - 1; i > 0; i--) {
            int n = UnityEngine.Random.Range(0, i);
            object tmp = arr[i];
            arr[i] = arr[n];
            arr[n] = tmp;
        }
    }

    public virtual void shuffleTiles()
    {
        int i;

        RandomizeBuiltinArray(fichas_disponibles);

        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                // New rack slots come from the array index: index 7 becomes x 2, y 1. Null entries
                // are shuffled too, so the empty slots move.
                fichas_disponibles[i].x = i % 5;
                fichas_disponibles[i].y = i / 5;

                fichas_disponibles[i].x_prev = fichas_disponibles[i].x;
                fichas_disponibles[i].y_prev = fichas_disponibles[i].y;
            }
        }
    }

    /// <summary>
    /// Runs on a worker thread. It gathers every placed tile as three parallel lists (type, x, y)
    /// and posts them through logica.
    /// </summary>
    public virtual void playRow()
    {
        string error_str = String.Empty;
        int j = 0;
        System.Collections.Generic.List<char> Ifichas = GameLogic.getNewList();
        System.Collections.Generic.List<int> Ifilas = GameLogic.getNewListInt();
        System.Collections.Generic.List<int> IColumnas = GameLogic.getNewListInt();

        for (int i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.colocada)
                {
                    Ifichas.Add(fichas_disponibles[i].tipo);
                    Ifilas.Add(fichas_disponibles[i].x);
                    IColumnas.Add(fichas_disponibles[i].y);
                    j++;
                }
            }
        }

        if (j > 0)
        {
            loading = true;
            // A non-zero code shows a localized error bubble, falling back to the text for code
            // 560 when none exists.
            response = logica.post(Ifichas, Ifilas, IColumnas, WebSystem.id_usuario);
            if (response == 0)
            {
                if (!is_single_player || SingleGameIsland.currentLevel != 0)
                {
                    show_interstitial_ad = true;
                    InterstitialScene.goToInterstital(String.Empty);
                }
                // This runs on a worker thread, so Update rebuilds the board on the main thread.
                logica.refresh = true;
            }
            else
            {
                
                show_error = true;
                error_time = currentTime;

                points_anim =  LocaleManager.getLiteral("error_code_" + response);

                if (points_anim == null) points_anim = LocaleManager.getLiteral("error_code_560");
                
                points_time = currentTime;
                points_max_x = Ficha.getCoordX(7, 200 * Styles.wpx);
                points_min_y = Ficha.getCoordY(7);
                points_rect = new Rect(points_max_x, points_min_y, 400 * Styles.wpx, 80 * Styles.wpy);
                points_float_anim = false;
                points_is_anim = true;
                points_type = 1;
                // The bubble picture depends on estado: tito_lose when estado is 1, mou_think
                // otherwise.
                if (logica.estado == 1) points_texture = tito_lose;
                else points_texture = mou_think;
            }
            
            loading = false;
        }
        else 
        {
            // With no tile placed, only the error subtitle is shown, using whatever response holds
            // from before.
            show_error = true;
            error_time = currentTime;
        }
    }

    /// <summary>
    /// Runs on a worker thread. A successful pass shows an interstitial outside the tutorial and
    /// flags the board for a rebuild.
    /// </summary>
    public virtual void loadPassTurn()
    {
        loading = true;
        response = logica.pass(WebSystem.id_usuario);
        loading = false;
        if (response == 0)
        {
            if (!is_single_player || SingleGameIsland.currentLevel != 0)
            {
                show_interstitial_ad = true;
                InterstitialScene.goToInterstital(String.Empty);
            }
            logica.refresh = true;
        }
        else
        {
            show_error = true;
            error_time = currentTime;
        }
    }

    public virtual void swapTiles()
    {
        int i;
        string error_str = String.Empty;
        int j = 0;
        System.Collections.Generic.List<char> Ifichas = GameLogic.getNewList();

        // Only tiles marked swapping are sent. The result code is stored, and swap mode ends
        // whatever it was.
        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.swapping)
                {
                    Ifichas.Add(fichas_disponibles[i].tipo);
                    j++;
                }
                
            }
        }

        loading = true;
        response = logica.swap(Ifichas);
        loading = false;
        if (!is_single_player || SingleGameIsland.currentLevel != 0)
        {
            show_interstitial_ad = true;
            InterstitialScene.goToInterstital(String.Empty);
        }
        cancelSwap();

    }

    public virtual IEnumerator rematchPartida()
    {
        // The rival is whichever of the two players is not the local user.
        int idrival = WebSystem.id_usuario != logica.id_usuario1 ? logica.id_usuario1 : logica.id_usuario2;

        loading = true;
        if (is_single_player) Application.LoadLevel("SingleGameIsland");
        else
        {
            WWW w3 = new WWW(WebSystem.baseURL + "crear_partida.php" + "?uid=" + WebSystem.UID + "&id_rival=" + idrival);
            yield return w3;
            string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
            Hashtable topResponse2 = (Hashtable)((JSONParse.JSONParse(message)));
            // A failed request or a reply that is not JSON ends the wait.
            if (topResponse2 == null) { loading = false; yield break; }
            // A server error code other than 0 sends the user to the login scene.
            int response2 = int.Parse(topResponse2["codigo_error"] + String.Empty);
            if (response2 == 0) Application.LoadLevel("GameList");
            else Application.LoadLevel("StartLogin");
        }

        loading = false;
    }

    /// <summary>
    /// parseResponse rebuilds the board. Resetting waiting_for_showed lets the waiting bubble
    /// appear again for the new board.
    /// </summary>
    public virtual void LoadTablero()
    {
        loading = true;
        parseResponse();
        waiting_for_showed = false;
        loading = false;
    }

    public virtual void dropPartida(int id_partida)
    {
        // Leaves the match only on a zero response; otherwise the screen stays as it is.
        int response = logica.resign(WebSystem.id_usuario);
        if (response == 0)
        {
            if (is_single_player) Application.LoadLevel("SingleGameIsland");
            else Application.LoadLevel("GameList");
        }
    }

    public virtual IEnumerator sendChat(int id_partida)
    {
        sendingchat = true;
        // The input is cleared before the request, so it stays empty while sending, and shows
        // "Error sending" if the send fails.
        string text = chatstring;
        chatstring = String.Empty;
        WWW w3 = new WWW(WebSystem.baseURL + "chat_post.php" + "?uid=" + WebSystem.UID + "&id_partida=" + id_partida + "&text=" + WWW.EscapeURL(text));
        yield return w3;
        string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
        Hashtable topResponse2 = (Hashtable)((JSONParse.JSONParse(message)));
        // A failed request or a reply that is not JSON counts as a failed send.
        int response2 = topResponse2 == null ? -1 : int.Parse(topResponse2["codigo_error"] + String.Empty);

        if (response2 == 0)
        {
            chatstring = String.Empty;
            // A successful send reloads the whole chat, so the new message shows up.
            StartCoroutine("chatLoad", id_partida);
        }
        else chatstring = "Error sending";
        sendingchat = false;
    }

    public virtual IEnumerator chatLoad(int id_partida)
    {
        sendingchat = true;
        WWW w3 = new WWW(WebSystem.baseURL + "chat_load.php" + "?uid=" + WebSystem.UID + "&id_partida=" + id_partida);
        yield return w3;
        string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
        
        this.chatResponse = (Hashtable)((JSONParse.JSONParse(message)));
        // A failed request or a reply that is not JSON ends the wait.
        if (chatResponse == null) { sendingchat = false; yield break; }
        int response2 = int.Parse(chatResponse["codigo_error"] + String.Empty);

        
        // A large y moves the scroll view to the end of the message list.
        if (response2 == 0) chatScrollPosition.y = 10000;
        sendingchat = false;
    }

    /// <summary>
    /// Reloads the board on a worker thread, but only when the given name is the opponent's alias.
    /// </summary>
    public virtual void refreshGame(string sriv)
    {
        Debug.Log("refreshGame " + sriv);
        string nom_usuario = WebSystem.id_usuario != logica.id_usuario1 ? logica.alias1 : logica.alias2;
        if (sriv == nom_usuario)
        {
            loading = true;
            System.Threading.Thread thread = new System.Threading.Thread(startLogicaWeb);
            thread.Start();
        }
    }

    /// <summary>
    /// Opens the chat and marks it unread when the given name is the opponent's alias.
    /// </summary>
    public virtual void refreshChat(string sriv)
    {
        Debug.Log("refreshChat " + sriv);
        string nom_usuario = WebSystem.id_usuario != logica.id_usuario1 ? logica.alias1 : logica.alias2;
        if (sriv == nom_usuario)
        {
            Styles.show_chat = true;
            Styles.chats_no_leidos = 1;
        }
    }

    /// <summary>
    /// Builds the same tile lists as playRow and asks logica.fakePost for a preview without sending
    /// a move. When no tile is placed, formulaResult is left as it was.
    /// </summary>
    void doFakePost()
    {
        int count = 0;
        int i;
        int length = 0;
        System.Collections.Generic.List<char> fichas = GameLogic.getNewList();
        System.Collections.Generic.List<int> filas = GameLogic.getNewListInt();
        System.Collections.Generic.List<int> columnas = GameLogic.getNewListInt();

        for (i = 0; i < (fichas_disponibles).Length; i++)
        {
            if (fichas_disponibles[i] != null)
            {
                if (fichas_disponibles[i].status == StatusType.colocada)
                {
                    fichas.Add(fichas_disponibles[i].tipo);
                    filas.Add(fichas_disponibles[i].x);
                    columnas.Add(fichas_disponibles[i].y);
                    count++;
                }
                // length counts all rack tiles present, placed or not, and is passed to fakePost
                // along with the placed ones.
                length++;
            }
        }

        if (count > 0) formulaResult = logica.fakePost(fichas, filas, columnas, WebSystem.id_usuario, length);
    }
}
