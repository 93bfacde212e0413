/*
 * Only holds inspector-assigned arrays of piece materials, board and piece objects, environment
 * materials and two board corner markers.
 */
using UnityEngine;
using System.Xml.Serialization;


public class GameInit : MonoBehaviour
{
    public Material[] mat_piece_white, mat_piece_black, mat_piece_gold_white, mat_piece_gold_black;
    public GameObject[] boardSet, boardSet_classic, piece_Rook, piece_Knight, piece_Bishop, piece_King, piece_Queen, piece_Pawn;

    public Transform board_marker_a1, board_marker_a8;

    public Material[] env_grad;
}
