/*
 * Splits a PGN text asset into games and hands their moves, one ply at a time, to the
 * ChessManager. Awake flattens the text and FindGames records where each game's moves begin.
 * GetPgnGame fills the ply-indexed move1 and annotation slots for one game, with white and black
 * moves alternating and "END" in the slot after the last move. GetNextMove only returns moves once
 * GetPgnGame has filled them.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class ChessUtils : MonoBehaviour{
	public ChessManager chessManager;

	public TextAsset pgn_data;
	private string pgn_raw;
	
	string stringToEdit = "Line1\nLine2";
	
	/// <summary>
	/// Per-ply slots, up to 200 per game: move1 holds a move's text and annotation holds the brace
	/// comment for the same ply.
	/// </summary>
	private string[] move1 = new string[200];
	private string[] move2 = new string[200];
	private string[] annotation = new string[200];
	private int[] record_start = new int[492];
	
	void Awake() {
		pgn_raw = pgn_data.text;
		// Joining the header lines puts the last header "]" right before "1.", the pattern FindGames
		// looks for; any other line break, of either platform, becomes one space between moves.
		pgn_raw = Regex.Replace(pgn_raw, @"\]\s*\n\s*", "]");
		pgn_raw = Regex.Replace(pgn_raw, @"\s*\n\s*", " ");
		
		FindGames();
	}
	
	void FindGames() {
		int count = 0;
		for(int index = 0; index + 3 < pgn_raw.Length; index++) {	
			// A game's moves start where a header's closing ']' is directly followed by "1.". A
			// '}' right after "1." is passed over.
			if(pgn_raw.Substring(index, 3  ) == "]1." 
			&& pgn_raw.Substring(index + 3, 1) != "}" ) {
				record_start[count] = index + 2;
				count ++;
				if(count == record_start.Length) {
					break;
				}
			}
		}
	}
	
	public void GetNextMove(int move) {
		chessManager.OnPgnAnswer(move1[move], annotation[move]);
	}
	
	public void GetPgnGame(int game_id) {
		if(game_id >= record_start.Length) {
			return;
		}
		
		int count = 0;
		int search_start = record_start[game_id];
		Array.Clear(annotation, 0, annotation.Length);

		int search_end = 0;
		bool found_end = false;
		
		while(!found_end) {
			bool have_move1 = false;
			int s1 = -1;
			int e1 = -1;
			
			int start_move2_search = search_start + 1;
			int move2_found_at= - 1;
			// Two passes per move number: m = 0 reads white's ply after the '.', and m = 1 reads
			// black's ply between the next two spaces.
			for(int m = 0; m < 2; m ++) {
				bool m1_end = false;
				for(int index = 1; index < 130; index++) {
					if(pgn_raw.Substring(start_move2_search + index, 1) == " ") {	
						
						string ending_mark = pgn_raw.Substring(start_move2_search + index + 1, 3);
						// A result token after a space ends the game: search_end points just past
						// it and "END" goes in the next ply slot.
						if(ending_mark == "0-1" || ending_mark == "1-0" || ending_mark == "1/2" ) {
							
								search_end = start_move2_search + index + 1 + 3;
								m1_end = true;
								found_end = true;
							
							move1[count + 1] = "END";
						}
						
						if(!have_move1) {
							have_move1 = true;
							move1[count] = pgn_raw.Substring(start_move2_search, index);
							
							// search for annotations
							int start_m3 = start_move2_search + index + 1;
							if(pgn_raw.Substring(start_m3, 1) == "{") {
								s1 = start_m3;
								for(int i = 1; i < 999; i++) {
									if(pgn_raw.Substring(s1 + i, 1) == "}") {
										e1 = s1 + i + 1;
										break;
									}	
								}
								// Keeps only the text between the braces. For "{good}" at s1 = 0,
								// the '}' is at 5, so e1 = 6 and the length 6 - 0 - 2 = 4 gives
								// "good".
								annotation[count] = pgn_raw.Substring(s1 + 1, e1 - s1 - 2);
							}
							
							if(s1 != -1) {
								// This works out to e1, the character after '}', so black's ply
								// search starts from the space after the comment.
								start_move2_search = start_move2_search +1 + (e1 - s1 + index);
								ending_mark = pgn_raw.Substring(start_move2_search + 1, 3);
								if(ending_mark == "0-1" || ending_mark == "1-0" || ending_mark == "1/2" ) {
									move1[count + 1] = "END";
									
										search_end = start_move2_search + 4;
										m1_end = true;
										found_end = true;
									
									break;
								}
							}
							else {
								start_move2_search += index;
							}

						}
						else {					
							move2_found_at = start_move2_search + index;
							move1[count] = pgn_raw.Substring(start_move2_search + 1, index - 1);
						}
						
						count ++;
						break;
					}
				}
				
				if(m1_end) {
					break;
				}
					
			}
			if(!found_end) {
				
				s1 = -1;
				e1 = -1;
				if(pgn_raw.Substring(move2_found_at + 1, 1) == "{") {
					s1 = move2_found_at + 1;
					for(int i = 1; i < 999; i++) {
						if(pgn_raw.Substring(move2_found_at + 1 + i, 1) == "}") {
							e1 = move2_found_at + 1 + i + 1;
							break;
						}	
					}
					annotation[count - 1] = pgn_raw.Substring(s1 + 1, e1 - s1 - 2);
				}
				
				if(s1 != -1) {
					move2_found_at = e1 +1;
				}
				
				// Looks up to ten characters ahead for the next move number's '.'. In " 2.Nf3" the
				// space, then the '2', then the '.' are tried, and that '.' becomes search_start.
				for(int search = 0; search < 10; search ++) {
					if(pgn_raw.Substring(move2_found_at + search, 1) == ".") {
						search_start = move2_found_at + search;
						break;
					}
					else {
						string ending_mark = pgn_raw.Substring(move2_found_at + search, 3);
						if(ending_mark == "0-1" || ending_mark == "1-0" || ending_mark == "1/2" ) {
							move1[count] = "END";
							
								search_end = move2_found_at + search + 3;
								found_end = true;
							
							break;						
						}
					}
				}
				
				
			}
		}
			
		stringToEdit = pgn_raw.Substring(record_start[game_id] - 1, search_end - (record_start[game_id] - 1));
	}
}
