/*
 * Wraps the Valil chess engine as an AI opponent. InitEngineDifficulty must run first, and
 * EngineMove then searches a FEN position and hands the move string to
 * chessManager.OnEngineAnswer. Levels below 3 choose at random between 2-ply and 3-ply engines,
 * falling back to a 32-ply engine on an empty result, while higher levels use one 32-ply engine at
 * a fixed depth.
 */
using UnityEngine;
using Valil.Chess.Engine;

public class ValilManager : MonoBehaviour
{

	
	public ChessManager chessManager;
	ChessEngine e, e_normal;
	bool init = false;
	string fen;
	int depth;
	bool use_diced_move;
	int diced_chance;
	
	
	public void InitEngineDifficulty(int ai_level)
	{
		// Clamped to 6, so levels 3 to 6 map to depth 1 to 4.
		if(ai_level>6)ai_level = 6;
		
		if(ai_level<3)
		{
			use_diced_move = true;

			if(ai_level == 0)diced_chance = 50;
			else if(ai_level == 1)diced_chance = 70;
			else if(ai_level == 2)diced_chance = 100;
		}
		else 
		{
			use_diced_move = false;
			
			int ply_depth = 32;
			
			Valil.Chess.Engine.ChessEngine.MAX_PLY = ply_depth;
			Valil.Chess.Engine.ChessEngine.MAX_MOV = ply_depth * 40;
			
			e_normal = new ChessEngine(true);
			Debug.Log("ai_level " + ai_level);
			switch(ai_level)
			{
				
				case 3:depth = 1;break;
				case 4:depth = 2;break;
				case 5:depth = 3;break;
				
				case 6:depth = 4;break;
				case 7:depth = 5;break;
				
				case 8:depth = 6;break;
			}
			
		}
		
		init = true;	
	}
	
	public void EngineMove(string _fen)
	{
		if(!init)return;
		
		fen = _fen;
		string next;
		
		if(use_diced_move)
		{
			// Random.Range with ints yields 0 to 99, so level 0 (chance 50) takes the 2-ply engine
			// on 49 of 100 rolls, and level 2 (chance 100) always takes the 3-ply one.
			if(Random.Range(0, 100)>diced_chance)
			{
				next = GetMoveEngine2();
				if(string.IsNullOrEmpty(next))
				{
					next = GetMoveEngine32();
				}
			}
			else 
			{
				next = GetMoveEngine3();
				if(string.IsNullOrEmpty(next))
				{
					next = GetMoveEngine32();
				}
			}
		}
		else 
		{
			next = e_normal.GetNextMove(fen, null, depth);
		}
		
		chessManager.OnEngineAnswer(next);
	}
	
	string GetMoveEngine2()
	{
		string next = string.Empty;
		
		int ply_depth = 2;
		// The static limits are set before the engine is constructed; MAX_MOV allows 40 moves per
		// ply, here 80.
		Valil.Chess.Engine.ChessEngine.MAX_PLY = ply_depth;
		Valil.Chess.Engine.ChessEngine.MAX_MOV = ply_depth * 40;
		e = new ChessEngine(true);
		next = e.GetNextMove(fen, null, depth);
		
		return next;
	}
	string GetMoveEngine3()
	{
		string next = string.Empty;
		
		int ply_depth = 3;
		Valil.Chess.Engine.ChessEngine.MAX_PLY = ply_depth;
		Valil.Chess.Engine.ChessEngine.MAX_MOV = ply_depth * 40;
		e = new ChessEngine(true);
		next = e.GetNextMove(fen, null, depth);
		
		return next;
	}
	
	string GetMoveEngine32()
	{
		string next = string.Empty;
		
		int ply_depth = 32;
		Valil.Chess.Engine.ChessEngine.MAX_PLY = ply_depth;
		Valil.Chess.Engine.ChessEngine.MAX_MOV = ply_depth * 40;
		e = new ChessEngine(true);
		next = e.GetNextMove(fen, null, depth);
		
		return next;
	}
	
	
}
