/*
 * Computes world positions for the 64 board squares and two 18-slot side areas from marker
 * transforms and a shared spacing, and draws them as editor gizmos when debug is set. Squares are
 * laid out row by row from the A1 marker. Side slots form three rows of six, mirrored by the
 * requested side and by SessionManager.GetSide().
 */
using UnityEngine;

public class BoardPrefab : MonoBehaviour {

    public bool debug;
    public Transform marker_sq_master_A1;
    public Transform marker_sq_side_A1;
    public float marker_sq_offset;
    public GameObject[] board_side;


    public void OnDrawGizmos () {
        if(!debug){
            return;
        }
	    Vector3[] coords = GetSqCoord();
        for(int i = 0; i<64; i++){
            Gizmos.DrawCube(coords[i], new Vector3(1f, 0.1f, 1f) * marker_sq_offset * 0.9f);
        }

        coords = GetSqCoordSide(1);
        for (int i = 0; i < 18; i++)
        {
            // The colour shades from red at slot 0 toward yellow at slot 17, which shows the fill
            // order.
            Gizmos.color = Color.Lerp(Color.red, Color.yellow, i / 18f);
            Gizmos.DrawCube(coords[i], new Vector3(1f, 0.1f, 1f) * marker_sq_offset * 0.9f);
        }

        coords = GetSqCoordSide(-1);
        for (int i = 0; i < 18; i++)
        {
            Gizmos.color = Color.Lerp(Color.red, Color.yellow, i / 18f);
            Gizmos.DrawCube(coords[i], new Vector3(1f, 0.1f, 1f) * marker_sq_offset * 0.9f);
        }
	}

    public Vector3[] GetSqCoord(){
        Vector3[] coords = new Vector3[64];

        //write abs 2D coord
        Vector2[] coords_2d = new Vector2[64];

        int abs_Y = 0;
        int abs_X = 0;

        for (int i = 0; i < 64; i++)
        {
            // Wraps after 8 columns: i=9 gives abs_X 1 and abs_Y 1, one spacing along x and one
            // along z from A1.
            if (abs_X == 8)
            {
                abs_X = 0;
                abs_Y++;
            }
            coords_2d[i] = new Vector2(marker_sq_master_A1.position.x + (abs_X * marker_sq_offset),  marker_sq_master_A1.position.z + (abs_Y*marker_sq_offset));
            // Raised 0.01 above the A1 marker so markers sit just above the board surface.
            coords[i] = new Vector3(coords_2d[i].x, marker_sq_master_A1.position.y + 0.01f, coords_2d[i].y);
            abs_X++;
        }
        return coords;
    }

    public Vector3[] GetSqCoordSide(int side)
    {
        Vector3[] coords = new Vector3[18];
        
        Vector2[] coords_2d = new Vector2[18];

        Vector3 base_pos = marker_sq_side_A1.position;
        // Side slots start two spacings along x from the side marker.
        base_pos.x += marker_sq_offset * 2f;

        int abs_X = 0;
        int abs_Y = 0;
        
        for (int i = 0; i < 18; i++)
        {
            // There are six slots per row, so slot 7 lands in row 1, column 1, and the 18 slots
            // fill rows 0 to 2.
            if (abs_X == 6)
            {
                abs_Y++;
                abs_X = 0;
            }

            if(side == 1){
                if (SessionManager.GetSide() != 1)
                {
                    // When GetSide() is not 1, z is negated, so columns extend toward -z instead
                    // of +z.
                    coords_2d[i] = new Vector2(base_pos.x - (abs_Y * marker_sq_offset), -(marker_sq_side_A1.position.z) + -(abs_X * marker_sq_offset));
                }
                else 
                {
                    coords_2d[i] = new Vector2(base_pos.x - (abs_Y * marker_sq_offset), marker_sq_side_A1.position.z + (abs_X * marker_sq_offset));
                }
            }
            else
            {
                // Side -1 mirrors x: it starts at -base_pos.x, and rows step toward +x instead of
                // -x.
                if (SessionManager.GetSide() != 1)
                {
                    coords_2d[i] = new Vector2(-base_pos.x + (abs_Y * marker_sq_offset), -(marker_sq_side_A1.position.z) - (abs_X * marker_sq_offset));
                }
                else 
                {
                    coords_2d[i] = new Vector2(-base_pos.x + (abs_Y * marker_sq_offset), -(-marker_sq_side_A1.position.z) + (abs_X * marker_sq_offset));
                }
            }
            


            // Each slot uses the side marker's height plus 0.01, like the board squares.
            coords[i] = new Vector3(coords_2d[i].x, marker_sq_side_A1.position.y + 0.01f, coords_2d[i].y);
            abs_X++;
        }
        return coords;
    }
}
