/*
 * Drives the Unity scene for a chess game. It builds the board set and one trigger collider per
 * square, keeps a piece GameObject for each occupied square of chessManager.board, and animates
 * moves, captures, castling, promotion and undo one frame at a time. chessManager starts a move
 * through PieceMovementInit, Update then steps PieceMovement until the piece arrives, and
 * completion goes back through chessManager.OnVisualCompleted. Piece shrink and grow animations
 * end in OnPieceObjectDone, and the flags piece_animation_pending, visual_complete_pending and
 * hold_movement keep the piece travel and those animations in step. Player taps enter through
 * ChangeSelected, and Init must run first because it fills the square_positions that every other
 * method indexes.
 */
using UnityEngine;

public class BoardVisual : MonoBehaviour
{

    /// <summary>
    /// Base travel speed in world units per second; GetSpeed adds the session speed preference to
    /// it and scales the sum by speed_curve.
    /// </summary>
    public float anim_speed = 5f;
    /// <summary>
    /// On a forward move the captured piece is sent to its tray once the mover is closer than this
    /// to the target; on undo the restored piece reappears once the mover is farther than this from
    /// its start.
    /// </summary>
    public float capture_distance = 0.5f;
    public float piece_cap_y = 0.01f;
    /// <summary>
    /// Assigned in Init from the spawned board set, which supplies square coordinates, tray
    /// coordinates and the two side boards.
    /// </summary>
    private BoardPrefab bPrefab;
    /// <summary>
    /// Only element 0 is read, evaluated at the remaining distance clamped to 0..1, so the curve
    /// shapes speed over the last world unit of travel.
    /// </summary>
    public AnimationCurve[] speed_curve;

    //UI elements prefabs
    public PlayMenuManager playMenuManager;
    public ChessManager chessManager;
    public float square_marker_offcet;

    public GameObject pfb_fx_smokePuffs;

    /// <summary>
    /// env_default is shown in 3D view mode and env_grad otherwise; both ApplyViewMode and
    /// OnSwitchOrient set this.
    /// </summary>
    public GameObject env_default;
    public GameObject env_grad;

    //Board Positions prefab
    public Vector3[] square_positions = new Vector3[64];

    //Captured pieces prefab
    public Transform[] board_Capture_root;
    /// <summary>
    /// Local slot positions inside each capture tray, filled by Init from GetSqCoordSide(1) and
    /// GetSqCoordSide(-1); the slot index is the matching lastId counter.
    /// </summary>
    public Vector3[] square_positions_Cap_W = new Vector3[16];
    public Vector3[] square_positions_Cap_B = new Vector3[16];
    /// <summary>
    /// Next free slot in each tray. A capture writes at the counter and increments it; an undo
    /// decrements it and takes that slot, so each tray works as a stack.
    /// </summary>
    public int pieces_captured_lastId_W = 0;
    public int pieces_captured_lastId_B = 0;

    //Piece instances
    public GameInit game_init;

    /// <summary>
    /// Piece objects indexed by square 0..63, kept parallel to chessManager.board.
    /// PieceMovementInit updates it when a move starts, not when the animation arrives.
    /// </summary>
    public GameObject[] board_pieces = new GameObject[64];
    /// <summary>
    /// One move marker and one capture marker per square, rebuilt by SelectorsInit whenever fx_type
    /// changes.
    /// </summary>
    public GameObject[] board_selection_move = new GameObject[64];
    public GameObject[] board_selection_capture = new GameObject[64];
    /// <summary>
    /// Tray contents: index 0 is the first piece captured into that tray.
    /// </summary>
    public GameObject[] board_pieces_cap_W = new GameObject[16];
    public GameObject[] board_pieces_cap_B = new GameObject[16];

    //selectors prefabs
    private int fx_type = 0;
    /// <summary>
    /// The three arrays are indexed by fx_type, which selects the marker style in use.
    /// </summary>
    public GameObject[] fx_selection_blue;
    public GameObject[] fx_selection_move;
    public GameObject[] fx_selection_capture;
    public GameObject fx_selection_KingCheck;
    public GameObject fx_selection_MakeMove;
    public Material fx_selection_blue_normal;
    public Material fx_selection_blue_dimmed;
    public Material fx_selection_blue_green;
    public Material fx_selection_round2_dark;
    public Material fx_selection_round2_light;
    public Material fx_selection_round2_dark_dimmed;
    public Material fx_selection_round2_light_dimmed;

    //movement activity vars
    public int side_current = 0;
    /// <summary>
    /// piece_animation_pending is true while a PieceObject shrink or grow runs.
    /// visual_complete_pending is set when travel ends during such an animation, so that
    /// OnPieceObjectDone sends the completion instead of PieceMovement.
    /// </summary>
    public bool piece_animation_pending = false;
    public bool visual_complete_pending = false;
    /// <summary>
    /// A captured piece waiting for its shrink to end, plus the tray slot it will move to;
    /// OnPieceObjectDone treats Vector3.zero as no slot pending.
    /// </summary>
    public GameObject piece_pending;
    /// <summary>
    /// Copy of the undo flag that OnPieceObjectDone reads to ignore the shrink callback of an undo.
    /// </summary>
    bool move_undo_active = false;

    //Movement taget and speed vars
    private int piece_selected = -1;
    /// <summary>
    /// Square the moving piece started from, used as the far end of the move trail.
    /// </summary>
    private int square_from = 0;
    /// <summary>
    /// Index 0 is the square the current leg ends on and index 1 is the second leg's square when
    /// castling; after the first leg, index 1 is copied into index 0.
    /// </summary>
    private int[] square_trg = new int[ 2 ];
    private GameObject piece_to_capture = null;

    /// <summary>
    /// While true, Update calls PieceMovement every frame; it is cleared only when the last leg
    /// arrives.
    /// </summary>
    public bool piece_movement = false;
    /// <summary>
    /// Hidden promoted piece that replaces the pawn object when the pawn lands.
    /// </summary>
    private GameObject piece_to_promote = null;
    private GameObject piece_pawn = null;

    public Vector3 piece_pendingPos = Vector3.zero;

    /// <summary>
    /// Per-leg data: index 0 is the piece moving now, index 1 is the second piece of a two-piece
    /// move.
    /// </summary>
    private GameObject[] piece_to_move = new GameObject[2];
    private Vector3[] pos_piece_target = new Vector3[2];
    private Vector3[] pos_piece_begin = new Vector3[2];

    //Move marker vars
    public MeshFilter[] moveMarker;
    /// <summary>
    /// moveMarker_wight is the half-width of the trail quad in world units; moveMarker_scale is the
    /// number of texture repeats per unit of trail length.
    /// </summary>
    public Transform[] tpoint;
    public float moveMarker_wight = 0.4f;
    public float moveMarker_scale = 2f;

    //UNDO vars
    private int piece_to_uncapture_targetId = 0;
    private int piece_to_uncapture_targetSide = 0;

    /// <summary>
    /// When true, PieceMovement returns at once; undo sets it while the restored piece shrinks out
    /// of its tray, and OnPieceObjectDone clears it.
    /// </summary>
    private bool hold_movement = false;

    //Pawn promotion
    private int makeMove_pendingSquare = -1;
    /// <summary>
    /// Set while the promotion menu is open; pending_sqFrom and pending_sqTo hold the pawn move
    /// until OnPromotionSelected passes it on.
    /// </summary>
    public bool pending_promotion = false;
    private int pending_sqFrom;
    private int pending_sqTo;
    

    //Visual Selectors
    private bool move_undo = false;
    private int move_castling = 0;

    //Animation and Sound vars
    public AudioClip sound_fx_KingCheck;
    /// <summary>
    /// Clips played through this object's AudioSource; source_pieceMovement is the travel sound,
    /// active only while a piece is actually moving.
    /// </summary>
    public AudioClip sound_pieceSelect;
    public AudioClip sound_makemove;
    public AudioClip sound_pieceCapture;
    public Audio_FadeIn source_pieceMovement;
    
    
    /// <summary>
    /// Maps the colour set id to a marker style: id 0 gives fx_type 2, id 1 gives 0, id 2 gives 1,
    /// and any other id leaves 0. ApplyViewMode repeats this mapping in 3D mode.
    /// </summary>
    void Awake()
    {
        if (SessionManager.GetGameSetColorsId() == 0)
        {
            fx_type = 2;
        }
        if (SessionManager.GetGameSetColorsId() == 1)
        {
            fx_type = 0;
        }
        if (SessionManager.GetGameSetColorsId() ==  2)
        {
            fx_type = 1;
        }
    }

    /// <summary>
    /// Frame-time totals, gathered only while a piece is moving and reset by Init.
    /// </summary>
    static float t_fps_total = 0;
    static int t_fps_count = 0;
    /// <summary>
    /// Returns the inverse of the mean frame time, or 0 before any sample. For example, 30 frames
    /// totalling 0.5 s give a mean of 1/60 s and return 60.
    /// </summary>
    public static float GetAverageFps()
    {
        if (t_fps_count > 0)
        {
            return 1 / (t_fps_total / t_fps_count);
        }
        return 0;
    }

    void Update()
    {
        // While paused nothing advances, and the movement sound object is left as it was.
        if (chessManager.game_paused) return;

        if (piece_movement)
        {
            PieceMovement();
            // The travel sound is off while hold_movement is set, because the piece stands still
            // then.
            source_pieceMovement.gameObject.SetActive(!hold_movement);
        }
        else
        {
            source_pieceMovement.gameObject.SetActive(false);
        }

        if (piece_movement)
        {
            // Frames of 3 seconds or more are left out of the average, so one long stall does not
            // skew it.
            if (Time.deltaTime < 3)
            {
                t_fps_total += Time.deltaTime;
                t_fps_count++;
            }

        }
    }

    //INIT VISUAL SCENE
    public void Init()
    {
        // Any board set already in the scene is removed at once, so repeated Init calls leave a
        // single board.
        GameObject boardSet_actual = GameObject.FindGameObjectWithTag("BoardSet");
        if (boardSet_actual != null)
        {
            DestroyImmediate(boardSet_actual);
        }

        GameObject boardSet = null;

        // style_board 0 uses the boardSet prefab turned -90 degrees about X; any other style uses
        // the classic prefab unrotated. Both lists are indexed by the colour set id.
        if (SessionManager.style_board == 0)
        {
            boardSet = GameObject.Instantiate(game_init.boardSet[SessionManager.GetGameSetColorsId()], Vector3.zero, Quaternion.identity) as GameObject;
            boardSet.transform.localEulerAngles = new Vector3(-90f, 0, 0);

        }
        else
        {
            boardSet = GameObject.Instantiate(game_init.boardSet_classic[SessionManager.GetGameSetColorsId()], Vector3.zero, Quaternion.identity) as GameObject;
            boardSet.transform.localEulerAngles = new Vector3(0, 0, 0); ;
        }

        boardSet.SetActive(true);
        bPrefab = boardSet.GetComponent<BoardPrefab>();
        Debug.Log(bPrefab.name);

        //Restart State.
        if (true)
        {
            // All square and tray coordinates come from the new prefab, so they change with the
            // board style.
            square_positions = bPrefab.GetSqCoord();
            square_positions_Cap_W = bPrefab.GetSqCoordSide(1);
            square_positions_Cap_B = bPrefab.GetSqCoordSide(-1);

            //Square marker and collider

            GameObject[] touch_planes = new GameObject[64];
            // Creates an empty child of the board for every square, named with its index and
            // tagged touch_plane, with a trigger box 90% of the square size on X and Z.
            for (int i = 0; i < 64; i++)
            {
                touch_planes[i] = new GameObject();
                touch_planes[i].name = i.ToString();
                touch_planes[i].transform.parent = bPrefab.transform;
                touch_planes[i].transform.position = square_positions[i];
                touch_planes[i].transform.tag = "touch_plane";
                BoxCollider boxCollider = touch_planes[i].AddComponent<BoxCollider>();
                boxCollider.isTrigger = true;
                boxCollider.size = new Vector3(bPrefab.marker_sq_offset, 0.05f, bPrefab.marker_sq_offset) * 0.9f;

                SelectorsInit();
            }

            // Builds the piece objects for the current logical board and resets both trays.
            PiecesFromBoard();

        }

        env_grad.GetComponent<Renderer>().material = game_init.env_grad[SessionManager.GetGameSetColorsId()];

        // A new board starts a new frame-rate average.
        t_fps_total = 0;
        t_fps_count = 0;
    }

    /// <summary>
    /// Destroys and re-creates the move and capture markers on every square from the prefabs of the
    /// current fx_type. Each new marker keeps its prefab's active state until GetVisualSelectors or
    /// ClearVisualSelectors sets it.
    /// </summary>
    void SelectorsInit()
    {
        for (int i = 0; i < 64; i++)
        {
            if (board_selection_move[i] != null)
            {
                DestroyImmediate(board_selection_move[i]);
            }
            if (board_selection_capture[i] != null)
            {
                DestroyImmediate(board_selection_capture[i]);
            }
            board_selection_move[i] = GameObject.Instantiate(fx_selection_move[fx_type], square_positions[i], Quaternion.identity) as GameObject;
            board_selection_capture[i] = GameObject.Instantiate(fx_selection_capture[fx_type], square_positions[i], Quaternion.identity) as GameObject;
        }
    }

    //INIT PIECE MOVEMENT VISUAL ASSIGNMENTS
    public void PieceMovementInit
        (
        bool _undo_move,
        int _square_piece1, int _square_target1, 
        int _square_piece2, int _square_target2, string piece_captured_type, 
        int enpassant_capture_host, string promoted,
        int side
        )
    {
        // Starts the animation of one move. For a forward move, the squares are the pieces'
        // current squares and their destinations; for an undo, piece1 stands on _square_piece1 and
        // returns to _square_target1. board_pieces is updated here and travel then runs in
        // PieceMovement.
        GetComponent<AudioSource>().PlayOneShot(sound_makemove, 1);

        //MoveMarks
        MoveMarker(0);
        // side_current chooses the capture tray in PieceCapture and decides in PieceMovement
        // whether the trail is drawn.
        side_current = side;

        move_undo = _undo_move;
        ClearVisualSelectors();
        this.move_undo_active = _undo_move;
        pos_piece_begin[ 0 ] = square_positions[_square_piece1];

        // The object references are read into piece_to_move and piece_to_capture before
        // board_pieces is overwritten, otherwise the captured object would be lost.
        if (!move_undo)
        {
            // In en passant the captured pawn is not on the target square, so it is taken from
            // enpassant_capture_host and that square is cleared. Otherwise the capture is whatever
            // stands on the target, which is null for a quiet move.
            if (enpassant_capture_host != -1)
            {
                piece_to_capture = board_pieces[enpassant_capture_host];
                board_pieces[enpassant_capture_host] = null;
            }
            else
            {
                piece_to_capture = board_pieces[ _square_target1 ];
            }
            piece_to_move[ 0 ] = board_pieces[ _square_piece1 ];

            pos_piece_target[ 0 ] = square_positions[ _square_target1 ];

            board_pieces[_square_target1] = board_pieces[_square_piece1];
            board_pieces[_square_piece1] = null;

            square_trg[ 0 ] = _square_target1;

            this.square_from = _square_piece1;

            // A second piece means castling. Its leg runs only after the first piece arrives,
            // using index 1 of the leg arrays.
            if (_square_piece2 != -1)
            {
                move_castling = 1;
                //we want to castle
                piece_to_move[ 1 ] = board_pieces[ _square_piece2 ];
                
                pos_piece_target[ 1 ] = square_positions[ _square_target2 ];

                board_pieces[_square_target2] = board_pieces[_square_piece2];
                board_pieces[_square_piece2] = null;

                square_trg[ 1 ] = _square_target2;
            }
            else
            {
                move_castling = 0;
            }

            // Promotion creates the new piece on the target square for -side, hidden, and puts it
            // in board_pieces at once. The pawn object then lives only in piece_to_move[0] until
            // PieceMovement destroys it on arrival.
            if (promoted == "Q" || promoted == "N" || promoted == "B" || promoted == "R")
            {
                piece_to_promote = this.InstancePiece(promoted, _square_target1, -side);
                piece_to_promote.SetActive(false);
                board_pieces[_square_target1] = piece_to_promote;
            }
            else
            {
                piece_to_promote = null;
            }

        }
        else
        {
            // Undoing a promotion swaps the promoted object for a visible pawn of side on its
            // square before travel starts, so the pawn is what moves back.
            if (promoted == "Q" || promoted == "N" || promoted == "B" || promoted == "R")
            {
                piece_to_promote = this.InstancePiece("P", _square_piece1, side);
                piece_to_promote.SetActive(true);
                Destroy(board_pieces[_square_piece1]);
                board_pieces[_square_piece1] = piece_to_promote;
                
            }

           

            //i need to re add piece to tcapture based on history data
            piece_to_uncapture_targetId = -1;

            piece_to_move[0] = board_pieces[_square_piece1];
                
            // The mover's reference is copied to its return square. Whether the square it leaves
            // is cleared depends on whether a captured piece must reappear there.
            board_pieces[_square_target1] = board_pieces[_square_piece1];

            // With en passant the pawn reappears on its host square, so the leaving square is
            // cleared. With a normal capture, a non-empty piece_captured_type, the captured piece
            // returns to the square the mover leaves, so that slot is kept for PieceUncapture to
            // fill.
            if (enpassant_capture_host != -1)
            {
                piece_to_uncapture_targetId = enpassant_capture_host;
                piece_to_uncapture_targetSide = -side;
                board_pieces[_square_piece1] = null;
            }
            else if(piece_captured_type != string.Empty)
            {
                piece_to_uncapture_targetId = _square_piece1;
                piece_to_uncapture_targetSide = -side;
            }
            else
            {
                board_pieces[_square_piece1] = null;
            }

            // PieceUncapture with disappear true takes the top piece of the tray and starts its
            // shrink, and hold_movement keeps the mover still until OnPieceObjectDone clears it.
            if (piece_to_uncapture_targetId != -1)
            {
                PieceUncapture(piece_to_uncapture_targetId, piece_to_uncapture_targetSide, true);
                hold_movement = true;
            }
            else
            {
                hold_movement = false;
            }

            pos_piece_target[0] = square_positions[_square_target1];
            square_trg[0] = _square_target1;
                

            if (_square_piece2 != -1)
            {
                move_castling = 1;
                //we want to castle
                piece_to_move[1] = board_pieces[_square_piece2];

                pos_piece_target[1] = square_positions[_square_target2];

                board_pieces[_square_target2] = board_pieces[_square_piece2];
                board_pieces[_square_piece2] = null;

                square_trg[1] = _square_target2;
            }
            else
            {
                move_castling = 0;
            }


           
        }
        piece_movement = true;
    }

    /// <summary>
    /// Speed is (anim_speed + 10 * pref_pieces_speed - 5) times the curve value at the clamped
    /// remaining distance. With anim_speed 5, a preference of 0.5 gives 5 and a preference of 1
    /// gives 10, before the curve factor. PieceMovement raises any result below 1 to 1.
    /// </summary>
    float GetSpeed(float distance_to_begin, float distance_to_target)
    {
        float accord_to_distance = speed_curve[0].Evaluate(Mathf.Clamp01(distance_to_target));

        return (anim_speed + (10 * SessionManager.pref_pieces_speed - 5)) * accord_to_distance;


    }

    void PieceMovement()
    {
        // Undo waits here while the restored piece leaves its tray.
        if (hold_movement) return;

        float target_distance = Vector3.Distance(piece_to_move[ 0 ].transform.position, pos_piece_target[ 0 ]);
        float source_distance = Vector3.Distance(piece_to_move[ 0 ].transform.position, pos_piece_begin[ 0 ]);


        // The floor of 1 unit per second keeps the piece moving even where the curve falls to 0
        // near the target.
        float speed = GetSpeed(source_distance, target_distance);
        source_pieceMovement.distance = target_distance;
        if (speed < 1f) speed = 1f;
        // MoveTowards does not overshoot, so the remaining distance becomes exactly 0. Because the
        // distances were measured before this step, arrival is noticed on the next frame.
        piece_to_move[ 0 ].transform.position = Vector3.MoveTowards(piece_to_move[ 0 ].transform.position, pos_piece_target[ 0 ], Time.deltaTime * speed);

        // The trail from the start square to the piece is drawn only on forward moves outside PGN
        // replay, and only for the local side's moves or in two-player mode.
        if (SessionManager.GetGameMode() != SessionManager.GameMode.PGN_replay)
        {
            if (move_undo == false)
            {
                if (side_current == SessionManager.GetSide() || SessionManager.GetGameMode() == SessionManager.GameMode.TwoP)
                {
                    MoveMarker(piece_to_move[0].transform.position, square_positions[square_from], 0);
                }
            }
        }

        if (move_undo)
        {
            if (piece_to_uncapture_targetId != -1)
            {
                // The restored piece is placed back only after the mover has left its square by
                // more than capture_distance, so the two do not overlap. The id is then reset so
                // this happens once.
                if (source_distance > this.capture_distance)
                {
                    PieceUncapture(piece_to_uncapture_targetId, piece_to_uncapture_targetSide, false);
                    piece_to_uncapture_targetId = -1;
                }
            }
            if (target_distance == 0)
            {
                if (move_castling == 0)
                {
                    //safeguard
                    piece_movement = false;
                    // If a piece animation is still running, the completion is left to
                    // OnPieceObjectDone through visual_complete_pending; otherwise it is reported
                    // now.
                    if (piece_animation_pending)
                    {
                        visual_complete_pending = true;
                    }
                    if (!piece_animation_pending)
                    {
                        chessManager.OnVisualCompleted();
                    }
                }
                else
                {
                    // Castling: the second piece's leg data moves into index 0 and travel
                    // continues next frame. move_castling goes from 1 to 0, so the next arrival
                    // takes the completion branch.
                    move_castling--;
                    piece_to_move[0] = piece_to_move[1];
                    pos_piece_target[0] = pos_piece_target[1];
                    square_trg[0] = square_trg[1];
                }
            }
        }
        else
        {
            if (piece_to_capture != null)
            {

                // The captured piece starts shrinking just before the mover lands. With
                // capture_distance 0.5, this happens when the mover is within half a unit of the
                // target.
                if (target_distance < this.capture_distance)
                {
                    PieceCapture(piece_to_capture);
                    piece_to_capture = null;
                }

            }

            if (target_distance == 0)
            {
                if (move_castling == 0)
                {
                    // On arrival the hidden promoted piece is shown and the pawn object that
                    // travelled is destroyed.
                    if (piece_to_promote != null)
                    {
                        piece_to_promote.SetActive(true);
                        Destroy(piece_to_move[0]);
                    }
                    piece_movement = false;
                    if (piece_animation_pending)
                    {
                        visual_complete_pending = true;
                    }
                    if (!piece_animation_pending)
                    {
                        chessManager.OnVisualCompleted();
                    }

                }
                else
                {
                    move_castling--;
                    piece_to_move[0] = piece_to_move[1];
                    pos_piece_target[0] = pos_piece_target[1];
                    square_trg[0] = square_trg[1];
                }

            }
        }
    }

    /// <summary>
    /// Shows the check marker on the king of the side in check, testing white first, and plays the
    /// check sound every time it is called while either king is in check. With no check, the marker
    /// is hidden.
    /// </summary>
    public void KingCheckFx()
    {
        if (chessManager.wKing_check || chessManager.bKing_check)
        {
            fx_selection_KingCheck.SetActive(true);
            GetComponent<AudioSource>().PlayOneShot(sound_fx_KingCheck, 1f);
            if (chessManager.wKing_check)

            {
                fx_selection_KingCheck.transform.position = square_positions[chessManager.wKing_sq];
            }
            else
            {
                fx_selection_KingCheck.transform.position = square_positions[chessManager.bKing_sq];
            }
            
        }
        else
        {
            fx_selection_KingCheck.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the pending animation and the undo hold. If a captured piece has finished shrinking
    /// and has a tray slot waiting, it is moved to that slot and grown with Animate(1), and
    /// piece_animation_pending stays true for that second phase. Then any deferred completion is
    /// reported.
    /// </summary>
    public void OnPieceObjectDone(float scale)
    {
        piece_animation_pending = false;
        this.hold_movement = false;

        if (piece_pending != null)
        {
            if (piece_pendingPos != Vector3.zero)
            {
                piece_pending.transform.localPosition = piece_pendingPos;
                piece_pending.GetComponent<PieceObject>().Animate(1);
                piece_pendingPos = Vector3.zero;
                piece_pending = null;
                piece_animation_pending = true;
            }
        }

        if (visual_complete_pending)
        {
            // During undo, a callback with scale 0 comes from the restored piece shrinking out of
            // its tray. Completion is held back until a later callback with a non-zero scale.
            if (move_undo_active)
            {
                if (scale == 0)
                {
                    return;
                }
            }

            visual_complete_pending = false;
            chessManager.OnVisualCompleted();

        }

    }

    //Stores captured data for persistence between games

    public string GetCapturedPieces()
    {
        // Writes both trays as 64 characters: 16 white-tray slots, then 16 black-tray slots, two
        // characters per slot. Each filled slot is the type letter followed by 1 for side 1 or 0
        // for side -1, and each empty slot is "XX". For example, a side -1 queen is written "Q0".
        // SetCapturedPieces reads the same layout.
        string output = string.Empty;

        for (int i = 0; i < 16; i++)
        {
            if (board_pieces_cap_W[i] != null)
            {
                PieceObject captured_piece = board_pieces_cap_W[i].GetComponent<PieceObject>();

                output += captured_piece.type;
                int modSide = captured_piece.side;
                if (modSide == -1)
                {
                    modSide = 0;
                }
                output += modSide;
            }
            else
            {
                output += "XX";
            }
        }

        for (int i = 0; i < 16; i++)
        {
            if (board_pieces_cap_B[i] != null)
            {
                PieceObject captured_piece = board_pieces_cap_B[i].GetComponent<PieceObject>();

                output += captured_piece.type;

                int modSide = captured_piece.side;
                if(modSide == -1)
                {
                    modSide = 0;
                }

                output += modSide;
            }
            else
            {
                output += "XX";
            }
        }

        return output;
    }

    /// <summary>
    /// Rebuilds both trays from a GetCapturedPieces string. The slot counters are not reset here,
    /// so the new pieces fill from the counters' current values; PiecesFromBoard leaves them at 0.
    /// </summary>
    public void SetCapturedPieces(string pieces)
    {
        for (int i = 0; i < 16; i++)
        {
            if (board_pieces_cap_W[i] != null)
            {
                Destroy(board_pieces_cap_W[i]);
            }
            if (board_pieces_cap_B[i] != null)
            {
                Destroy(board_pieces_cap_B[i]);
            }
        }

        // An empty string only clears the trays. Any other string must have at least 64
        // characters, or Substring throws.
        if (pieces != string.Empty)
        {
            for (int i = 0; i < 32; i += 2)
            {
                if (pieces.Substring(i, 2) != "XX")
                {
                    int side_value = 0;
                    // A digit that does not parse leaves 0, and in this first half 0 becomes side
                    // -1.
                    int.TryParse(pieces.Substring(i + 1, 1), out side_value);
                    if (side_value == 0)
                    {
                        side_value = -1;
                    }

                    // Square 0 is only the spawn point; the piece is re-parented to the tray root
                    // and moved to its slot straight away.
                    GameObject captured_piece = InstancePiece(pieces.Substring(i, 1), 0, side_value);
                    captured_piece.transform.parent = board_Capture_root[0];
                    captured_piece.transform.localPosition = square_positions_Cap_W[pieces_captured_lastId_W];
                    board_pieces_cap_W[pieces_captured_lastId_W] = captured_piece;
                    pieces_captured_lastId_W++;
                }
            }

            for (int i = 32; i < 64; i += 2)
            {
                if (pieces.Substring(i, 2) != "XX")
                {
                    int side_value = 0;
                    int.TryParse(pieces.Substring(i + 1, 1), out side_value);
                    // In the second half the parsed digit is used as the side unchanged.
                    GameObject captured_piece = InstancePiece(pieces.Substring(i, 1), 0, side_value);
                    captured_piece.transform.parent = board_Capture_root[1];
                    captured_piece.transform.localPosition = square_positions_Cap_B[pieces_captured_lastId_B];
                    board_pieces_cap_B[pieces_captured_lastId_B] = captured_piece;
                    pieces_captured_lastId_B++;
                }
            }
        }
    }

    /// <summary>
    /// With side_current other than 1, the piece goes to the white tray under
    /// board_Capture_root[0]; with side_current 1, it goes to the black tray under
    /// board_Capture_root[1]. The piece shrinks in place first, and its slot position is kept in
    /// piece_pendingPos for OnPieceObjectDone to apply.
    /// </summary>
    private void PieceCapture( GameObject piece )
    {
        Vector3 pos_hud = Vector3.zero;
        
        if (side_current != 1)
        {
            board_pieces_cap_W[pieces_captured_lastId_W] = piece;
            pos_hud = square_positions_Cap_W[pieces_captured_lastId_W];
            pieces_captured_lastId_W++;
            piece.transform.parent = board_Capture_root[0];

        }
        else
        {
            board_pieces_cap_B[pieces_captured_lastId_B] = piece;
            pos_hud = square_positions_Cap_B[pieces_captured_lastId_B];
            pieces_captured_lastId_B++;
            piece.transform.parent = board_Capture_root[1];
        }

        piece_pending = piece;
        piece_pending.GetComponent<PieceObject>().Animate(0);
        piece_animation_pending = true;
        piece_pendingPos = pos_hud;

        GetComponent<AudioSource>().PlayOneShot(sound_pieceCapture, 1f);

    }

    /// <summary>
    /// Trays are stacks: undo always takes the most recently captured piece from the top. With
    /// disappear true the piece is pulled from the tray and hidden; with false it is placed on its
    /// square and shown again.
    /// </summary>
    void PieceUncapture(int target_id, int side_to_uncapture, bool disappear)
    {
        if (disappear)
        {
            GameObject p_piece;

            if (side_to_uncapture != 1)
            {
                // The counter points at the next free slot, so it is decremented before reading.
                // For example, a counter of 3 means slots 0 to 2 are filled; undo takes slot 2 and
                // leaves the counter at 2.
                pieces_captured_lastId_W--;
                p_piece = board_pieces_cap_W[pieces_captured_lastId_W];
                board_pieces_cap_W[pieces_captured_lastId_W] = null;
            }
            else
            {
                pieces_captured_lastId_B--;
                p_piece = board_pieces_cap_B[pieces_captured_lastId_B];
                board_pieces_cap_B[pieces_captured_lastId_B] = null;
            }

            
            // The piece leaves the tray and is recorded on its square before it shrinks.
            // piece_pending is cleared so OnPieceObjectDone does not send it to a tray slot again.
            p_piece.transform.parent = null;

            board_pieces[target_id] = p_piece;
            board_pieces[target_id].GetComponent<PieceObject>().Animate(0);
            piece_pending = null;
            piece_animation_pending = true;

        }
        else
        {
            // Second phase, run from PieceMovement once the mover has cleared the square: the
            // piece is placed on its square and grown back.
            board_pieces[target_id].transform.position = square_positions[target_id];
            board_pieces[target_id].GetComponent<PieceObject>().Animate(1);
        }
    }

   

    //PIECE SELECTION VISUALS
    public void ChangeSelected(int _square_id)
    {
        //move marker
        MoveMarker(0);

        // Handles a tap on a square. The trail, the pending confirmation and its marker are reset
        // first. A piece of the local side becomes the selection; any other square is treated as a
        // move target for the current selection.
        makeMove_pendingSquare = -1;
        playMenuManager.ActivateMakeMoveBtn(false);
        fx_selection_MakeMove.SetActive(false);

        bool missingPiece = false;

        if (chessManager.board[_square_id] != null)
        {
            // Selecting an own piece highlights it with the marker of the current fx_type and
            // shows its move markers.
            if (chessManager.board[_square_id].side == SessionManager.GetSide())

            {
                fx_selection_blue[fx_type].SetActive(true);
                fx_selection_blue[fx_type].transform.position = square_positions[_square_id];
                this.piece_selected = _square_id;
                GetComponent<AudioSource>().PlayOneShot(sound_pieceSelect, 1f);
                GetVisualSelectors(_square_id);
            }
            else missingPiece = true;
        }
        else missingPiece = true;

        // A target is considered only when a piece is already selected.
        if (missingPiece && piece_selected != -1)
        {
            //EMPTY SQUARE and VALID MOVE

            
            {
                // Only move codes 1, 2 and 4 can be played. Code 3 still gets a marker in
                // GetVisualSelectors but is ignored here.
                if (chessManager.board[piece_selected].moves[_square_id] == 1 || chessManager.board[piece_selected].moves[_square_id] == 2 || chessManager.board[piece_selected].moves[_square_id] == 4)
                {
                    //IF MOVE, CHECK PROMOTIONS
                    if (SessionManager.pref_checkMoves == 0)
                    {
                        // With pref_checkMoves 0 the move is made at once.
                        MakeMove(_square_id);
                    }
                    else
                    {
                        // In confirm mode the square is stored and the confirm button and marker
                        // are shown; OnMakeMove then completes the move.
                        this.makeMove_pendingSquare = _square_id;
                        this.playMenuManager.ActivateMakeMoveBtn(true);
                        fx_selection_MakeMove.SetActive(true);
                        fx_selection_MakeMove.transform.position = square_positions[_square_id];

                    }

                }
            }
        }
    }

    /// <summary>
    /// For a pawn, the second character of the Num_to_Index text is tested. For example, "e8" gives
    /// "8", which sends the move to the promotion menu, and OnPromotionSelected finishes it from
    /// pending_sqFrom and pending_sqTo. All other moves go straight to MakeBoardMove, and the
    /// selection is cleared.
    /// </summary>
    void MakeMove(int _square_id)
    {
        if (chessManager.board[piece_selected].type == "P")

        {

            if ((chessManager.Num_to_Index(_square_id).Substring(1, 1) == "8") || (chessManager.Num_to_Index(_square_id).Substring(1, 1) == "1"))
            {
                this.pending_sqFrom = piece_selected;
                this.pending_sqTo = _square_id;
                this.pending_promotion = true;
                this.playMenuManager.OnPromotion();
            }
            else
            {
                chessManager.MakeBoardMove(piece_selected, _square_id, string.Empty);
                ClearVisualSelectors();
                this.piece_selected = -1;
            }

        }
        else
        {
            
            chessManager.MakeBoardMove(piece_selected, _square_id, string.Empty);
            ClearVisualSelectors();
            this.piece_selected = -1;
        }
    }

    public void OnMakeMove()
    {
        // The confirm button does nothing but hide itself and its marker when no square is
        // pending.
        if (makeMove_pendingSquare != -1)
        {
            MakeMove(makeMove_pendingSquare);
        }
        fx_selection_MakeMove.SetActive(false);
        playMenuManager.ActivateMakeMoveBtn(false);
    }

    public void OnPromotionSelected(string _piece_promoted)
    {
        // Completes the move stored by MakeMove with the chosen piece letter and clears the
        // selection.
        this.pending_promotion = false;
        chessManager.MakeBoardMove(pending_sqFrom, pending_sqTo, _piece_promoted);
        ClearVisualSelectors();
        this.piece_selected = -1;
    }

    void GetVisualSelectors(int _square_id)
    {
        // Markers are shown only when pref_pieces_showMoves is 1.
        if (SessionManager.pref_pieces_showMoves != 1) return;

        // For each square, the selected piece's move code picks the markers: codes 1, 3 and 4 show
        // the move marker, code 2 shows the capture marker, and any other code hides both.
        for (int i = 0; i < 64; i++)
        {
            bool use_dark_marker = false;

            int n_possibleMove = chessManager.board[_square_id].moves[i];

            if (n_possibleMove == 1 || n_possibleMove == 4 || n_possibleMove == 3)
            {
                board_selection_move[i].SetActive(true);
                board_selection_move[i].GetComponent<Animation>().Play();

                // Style 1 tints by code: normal for 1, dimmed for 3, green for 4.
                if (fx_type == 1)
                {
                    if (n_possibleMove == 1)
                    {
                        board_selection_move[i].GetComponent<Renderer>().material = fx_selection_blue_normal;
                    }
                    else if (n_possibleMove == 3)
                    {
                        board_selection_move[i].GetComponent<Renderer>().material = fx_selection_blue_dimmed;

                    }
                    else if (n_possibleMove == 4)
                    {
                        board_selection_move[i].GetComponent<Renderer>().material = fx_selection_blue_green;

                    }


                }

                // Style 0 keeps codes 1 and 4 visible and hides the marker again for code 3.
                if (fx_type == 0)
                {
                    if (n_possibleMove == 1)
                    {
                        board_selection_move[i].SetActive(true);
                    }
                    else if (n_possibleMove == 3)
                    {
                        board_selection_move[i].SetActive(false);

                    }
                    else if (n_possibleMove == 4)
                    {
                        board_selection_move[i].SetActive(true);

                    }

                }


                // Style 2 chooses between light and dark round materials, with a dimmed variant
                // for code 3.
                if (fx_type == 2)
                {

                    if (n_possibleMove == 1)
                    {
                        if (use_dark_marker)
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_dark;
                        }
                        else
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_light;
                        }

                        
                    }
                    else if (n_possibleMove == 3)
                    {
                        if (use_dark_marker)
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_dark_dimmed;
                        }
                        else
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_light_dimmed;
                        }
                    }
                    else if (n_possibleMove == 4)
                    {

                        if (use_dark_marker)
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_dark;
                        }
                        else
                        {
                            board_selection_move[i].GetComponent<Renderer>().material = fx_selection_round2_light;
                        }

                    }
                }
            }
            else
            {
                board_selection_move[i].SetActive(false);
            }

            if (n_possibleMove == 2)
            {
                board_selection_capture[i].SetActive(true);
                board_selection_capture[i].GetComponent<Animation>().Play();
            }
            else
            {
                board_selection_capture[i].SetActive(false);
            }
        }


    }

    public void ClearVisualSelectors()
    {
        // All three selection highlights are hidden whatever fx_type is. The check marker is
        // hidden too, so KingCheckFx has to run again after a clear to show it.
        fx_selection_blue[0].SetActive(false);
        fx_selection_blue[1].SetActive(false);
        fx_selection_blue[2].SetActive(false);
        fx_selection_KingCheck.SetActive(false);
        fx_selection_MakeMove.SetActive(false);

        for (int i = 0; i < 64; i++)
        {
            // Only active markers are switched off.
            if (board_selection_move[i].activeInHierarchy)
            {
                board_selection_move[i].SetActive(false);
            }
            if (board_selection_capture[i].activeInHierarchy)
            {
                board_selection_capture[i].SetActive(false);
            }
        }
    }

    //INIT VISUAL PIECES FORM BOARD
    public void PiecesFromBoard()
    {
        
        // Destroys every piece object and creates new ones from chessManager.board, so the scene
        // matches the logical board with no animation.
        for (int i = 0; i < 64; i++)
        {
            if (board_pieces[i] != null)
            {
                GameObject.Destroy(board_pieces[i]);
                board_pieces[i] = null;
            }

            if (chessManager.board[i] != null)
            {
                board_pieces[i] = InstancePiece(chessManager.board[i].type, i, chessManager.board[i].side);

                Transform meshT =  board_pieces[i].transform.Find("mesh");
                // Each piece gets a random yaw except kings, which get 0, and bishops and knights,
                // which get -90 or 90. For side 1, squares below 4 get -90 and the rest 90; for
                // the other side, squares below 59 get -90 and the rest 90. For example, a side 1
                // knight on square 6 gets 90.
                float rotY = UnityEngine.Random.Range(0f, 360f);
                if (chessManager.board[i].type == "K")
                {
                    rotY = 0;
                }
                if (chessManager.board[i].type == "B" || chessManager.board[i].type == "N")
                {
                    if (chessManager.board[i].side == 1)
                    {
                        if (i < 4)
                        {
                            rotY = -90;
                        }
                        else
                        {
                            rotY = 90;
                        }

                    }
                    else
                    {
                        if (i < 59)
                        {
                            rotY = -90;
                        }
                        else
                        {
                            rotY = 90;
                        }
                    }
                }

                meshT.localEulerAngles = new Vector3(0, rotY, 0);
            }
        }

        // Both tray counters restart at 0, and the tray objects are destroyed.
        pieces_captured_lastId_W = 0;
        pieces_captured_lastId_B = 0;

        for (int i = 0; i < 16; i++)
        {
            if (board_pieces_cap_W[i] != null)
            {
                GameObject.Destroy(board_pieces_cap_W[i]);
            }

            if (board_pieces_cap_B[i] != null)
            {
                GameObject.Destroy(board_pieces_cap_B[i]);
            }
        }

    }

    //ON VISUAL CREATION
    GameObject InstancePiece(string type, int square, int side)
    {
        // The type is upper-cased, so lower-case letters pick the same prefab. The type must be
        // one of R, N, B, K, Q or P, or prefab stays null and Instantiate has nothing to copy.
        type = type.ToUpper();
        GameObject prefab = null;


        switch (type)
        {
            case ("R"):
                {
                    prefab = this.game_init.piece_Rook[SessionManager.GetGameSetPiecesId()];
                    break;
                }

            case ("N"):
                {
                    prefab = this.game_init.piece_Knight[SessionManager.GetGameSetPiecesId()];
                    break;
                }

            case ("B"):
                {
                    prefab = this.game_init.piece_Bishop[SessionManager.GetGameSetPiecesId()];
                    break;
                }

            case ("K"):
                {
                    prefab = this.game_init.piece_King[SessionManager.GetGameSetPiecesId()];
                    break;
                }

            case ("Q"):
                {
                    prefab = this.game_init.piece_Queen[SessionManager.GetGameSetPiecesId()];
                    break;
                }

            case ("P"):
                {
                    prefab = this.game_init.piece_Pawn[SessionManager.GetGameSetPiecesId()];
                    break;
                }

        }

        Vector3 pos = square_positions[square];

        GameObject piece = GameObject.Instantiate(prefab, pos, Quaternion.identity) as GameObject;


        // Slot 0 is the body material for the side and slot 1 the trim. style_pieces 0 uses the
        // gold trim for the side; other styles repeat the body material. Pawns take only the body
        // material.
        Material[] piece_materials = new Material[2];

        piece_materials[0] = this.game_init.mat_piece_white[SessionManager.GetGameSetColorsId()];
        if (side == -1) piece_materials[0] = this.game_init.mat_piece_black[SessionManager.GetGameSetColorsId()];

        if (SessionManager.style_pieces == 0)
        {
            piece_materials[1] = this.game_init.mat_piece_gold_white[SessionManager.GetGameSetColorsId()]; ;
            if (side == -1) piece_materials[1] = this.game_init.mat_piece_gold_black[SessionManager.GetGameSetColorsId()]; ;
        }else
        {
            piece_materials[1] = piece_materials[0];
        }


        Transform visual_child = piece.transform.Find("mesh");
        if (type != "P")
        {
            visual_child.GetComponent<Renderer>().sharedMaterials = piece_materials;
        }
        else
        {
            visual_child.GetComponent<Renderer>().sharedMaterial = piece_materials[0];
        }

        PieceObject p_piece = piece.GetComponent<PieceObject>();
        p_piece.type = type;
        p_piece.side = side;
        // The new piece takes the current 2D or 3D icon mode and faces the current view side.
        p_piece.IconMode(SessionManager.pref_cam_3dMode == 1, side);
        p_piece.IconTurn(playMenuManager.dragMauseOrbit.viewside_current);

        return piece;
    }

    /// <summary>
    /// Switches every piece between icon and 3D display. Board pieces take their side from
    /// chessManager.board, so both boards must agree square by square. White-tray pieces are given
    /// side -1 and black-tray pieces side 1.
    /// </summary>
    public void ApplyViewMode(bool mode_3d)
    {
        for (int i = 0; i < 64; i++)
        {
            if (board_pieces[i] != null)
            {
                board_pieces[i].GetComponent<PieceObject>().IconMode(mode_3d, chessManager.board[i].side);
            }
        }
        for (int i = 0; i < 16; i++)
        {
            if (board_pieces_cap_W[i] != null)
            {
                board_pieces_cap_W[i].GetComponent<PieceObject>().IconMode(mode_3d, -1);
            }

            if (board_pieces_cap_B[i] != null)
            {
                board_pieces_cap_B[i].GetComponent<PieceObject>().IconMode(mode_3d, 1);
            }
        }

        // In 3D the marker style follows the colour set as in Awake; in 2D it is always 1. The
        // markers are then rebuilt for that style.
        if(mode_3d)
        {
            if (SessionManager.GetGameSetColorsId() == 0)
            {
                fx_type = 2;
            }
            if (SessionManager.GetGameSetColorsId() == 1)
            {
                fx_type = 0;
            }
            if (SessionManager.GetGameSetColorsId() == 2)
            {
                fx_type = 1;
            }
        }else
        {
            fx_type = 1;
        }

        this.makeMove_pendingSquare = -1;
        ClearVisualSelectors();
        SelectorsInit();

        // The trays and side boards appear only in 3D landscape, that is with portrait mode off.
        CaptureRoomEnabled(mode_3d && SessionManager.pref_cam_portraitMode == 0);
        env_default.gameObject.SetActive(SessionManager.pref_cam_3dMode == 1);
        env_grad.gameObject.SetActive(SessionManager.pref_cam_3dMode != 1);
    }

    public void OnSwitchOrient()
    {
        // Re-applies the tray and environment visibility after an orientation change without
        // touching the markers.
        CaptureRoomEnabled(SessionManager.pref_cam_portraitMode == 0 && SessionManager.pref_cam_3dMode == 1);
        env_default.gameObject.SetActive(SessionManager.pref_cam_3dMode == 1);
        env_grad.gameObject.SetActive(SessionManager.pref_cam_3dMode != 1);
    }

    /// <summary>
    /// Trays are hidden by lifting both roots 100 units on Y instead of deactivating them, so the
    /// tray pieces keep their slot positions. The two side boards of the prefab are toggled
    /// directly.
    /// </summary>
    void CaptureRoomEnabled(bool state)
    {
        Vector3 position = Vector3.zero;

        if (!state)
        {
            position.y = 100;
        }

        board_Capture_root[0].position = position;
        board_Capture_root[1].position = position;

        bPrefab.board_side[0].SetActive(state);
        bPrefab.board_side[1].SetActive(state);
    }


    //MOVE MARKER COOL TRAIL

    void MoveMarker(Vector3 pos_from, Vector3 pos_to, int side)
    {
        // Builds a new quad mesh for the trail on each call and destroys the previous one. Marker
        // index side gets alpha 0.9 and the other index alpha 0. The texture repeats once per
        // 1/moveMarker_scale units of length; for example, a length of 2 with a scale of 2 tiles
        // it 4 times.
        Mesh mesh = new Mesh();

        moveMarker[side].GetComponent<Renderer>().enabled = true;
        Destroy(moveMarker[side].mesh);
        moveMarker[side].mesh = mesh;

        moveMarker[side].GetComponent<Renderer>().material.mainTextureScale = new Vector2(Vector3.Distance(pos_to, pos_from) * moveMarker_scale, 1f);

        if (side == 1)
        {
            Color hold = moveMarker[side].GetComponent<Renderer>().material.color; hold.a = 0;
            moveMarker[0].GetComponent<Renderer>().material.color = hold;


            hold.a = 0.9f;
            moveMarker[1].GetComponent<Renderer>().material.color = hold;
        }
        else
        {
            Color hold = moveMarker[side].GetComponent<Renderer>().material.color; hold.a = 0.9f;
            moveMarker[0].GetComponent<Renderer>().material.color = hold;


            hold.a = 0;
            moveMarker[1].GetComponent<Renderer>().material.color = hold;
        }

        Vector3[] vertices = new Vector3[4];

        // Crossing the direction with up gives a horizontal perpendicular of length
        // moveMarker_wight. The four corners are pushed to each side of both ends and flattened to
        // y 0. When the two points coincide, the direction is zero and the quad has no width.
        Vector3 trail_width = (Vector3.Cross((pos_to - pos_from).normalized, Vector3.up)) * moveMarker_wight;
        vertices[0] = new Vector3((pos_from + trail_width).x, 0, (pos_from + trail_width).z);
        vertices[1] = new Vector3((pos_from - trail_width).x, 0, (pos_from - trail_width).z);
        vertices[2] = new Vector3((pos_to + trail_width).x, 0, (pos_to + trail_width).z);
        vertices[3] = new Vector3((pos_to - trail_width).x, 0, (pos_to - trail_width).z);

        mesh.vertices = vertices;

        // Two triangles over corners 0, 2, 1 and 2, 3, 1 cover the quad between the start edge and
        // the end edge.
        int[] tri = new int[6];

        // Lower left triangle.
        tri[0] = 0;
        tri[1] = 2;
        tri[2] = 1;

        // Upper right triangle.   
        tri[3] = 2;
        tri[4] = 3;
        tri[5] = 1;

        mesh.triangles = tri;

        Vector2[] uv = new Vector2[4];

        // UV Mapping
        uv[0] = new Vector2(1, 0);
        // U runs from 1 at the start edge to 0 at the end edge, and V goes across the width.
        uv[1] = new Vector2(1, 1);
        uv[2] = new Vector2(0, 0);
        uv[3] = new Vector2(0, 1);

        mesh.uv = uv;

        Vector3[] normals = new Vector3[4];

        // Normals
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;

        mesh.normals = normals;


    }

    /// <summary>
    /// Hides the trail of the given index without touching its mesh; the next draw replaces the
    /// mesh.
    /// </summary>
    public void MoveMarker(int side)
    {
        moveMarker[side].GetComponent<Renderer>().enabled = false;

    }

    /// <summary>
    /// Turns only the pieces on the board to the current view side; tray pieces keep their facing.
    /// </summary>
    public void TurnPIcons()
    {
        for (int i = 0; i < 64; i++)
        {
            if (board_pieces[i] != null)
            {
                board_pieces[i].GetComponent<PieceObject>().IconTurn(playMenuManager.dragMauseOrbit.viewside_current);
            }
        }
    }



    /// <summary>
    /// Any non-zero remainder counts as odd, so negative numbers work too. For example, -3 % 2 is
    /// -1, which returns true.
    /// </summary>
    public static bool IsOdd(int value)
    {
        return value % 2 != 0;
    }

}
