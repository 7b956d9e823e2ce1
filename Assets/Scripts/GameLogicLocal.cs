/*
 * Runs a local match in which player 2 is a computer opponent, keeping the board, both racks, the
 * shuffled bag, the scores and the turn state in fields shared with the GameLogic base. The
 * constructor reshapes tile counts from the symbol level and AI level, then either restores the
 * saved "single_player_match" or deals a new game. Each accepted post, pass or swap flips estado
 * between 1 and 2, saves the match and, when the turn reaches player 2, starts runIA on a
 * background thread. runIA asks CIa for candidate placements, rescores them on board copies, picks
 * one by IALEVEL and submits it through the public post, swap and pass methods, then sets refresh.
 * serialize and deserialize move the whole state into and out of a MiniJSON hashtable, and loading
 * a finished match deals a new one instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using System;
using System.Threading;

public class GameLogicLocal : GameLogic
{
		/// <summary>
		/// Player 1's rack; crear_partida fills it with nine drawn tiles plus '=', and post
		/// replaces it wholesale when a move is accepted.
		/// </summary>
		private List<char> fichas1;
		/// <summary>
		/// Player 2's rack, the one runIA hands to CIa and plays from.
		/// </summary>
		private List<char> fichas2;
		/// <summary>
		/// Bag of undealt tiles; swap and post draw from index 0, so it is shuffled whenever tiles
		/// are returned to it.
		/// </summary>
		private List<char> fichas_restantes;
		/// <summary>
		/// Last action tag, a verb plus the turn number at the time, e.g. "tira1" after player 1
		/// posts or "pasa2" after player 2 passes; a new deal sets "inicio".
		/// </summary>
		private string ultima_accion;
		/// <summary>
		/// AI strength, used both to thin tile counts in the constructor and to choose how far down
		/// the scored solution list runIA plays.
		/// </summary>
		private int IALEVEL;
		/// <summary>
		/// Becomes true after the first accepted post; runIA passes its negation to CIa and
		/// serialize persists it.
		/// </summary>
		private bool tablero_iniciado;

		/// <summary>
		/// Fixes the player ids at 1 and 2, which lets estado 1 and 2 double as whose turn it is,
		/// reshapes the tile counts, allocates blank last_move and ah boards, then restores or
		/// deals the match.
		/// </summary>
		public GameLogicLocal (int symlevel, int ialevel) : base ()
		{
				id_usuario1 = 1;
				id_usuario2 = 2;
				
				alias1 = "Player 1";
				alias2 = "Player 2";
				IALEVEL = ialevel;
				
				// Tile counts are scaled per symbol level before the bag is built; each match
				// scales its own copy of fichas_originales.
				foreach (FichaOriginal fo in fichas_originales) {
						
						// Level 0 keeps only '+' among the four operators (doubled, the rest
						// zeroed), level 1 adds '-', level 2 adds '*'; '/' is zeroed at each of
						// these levels, and the final 1.2 factor applies at levels 0 and 1 only.
						if (symlevel == 0) {
								if (fo.label == '+') {
										fo.num = fo.num * 2;
								} else if (fo.label == '-' || fo.label == '*' || fo.label == '/') {
										fo.num = 0;
								}
								fo.num = (int)(fo.num * 1.2);
						} else if (symlevel == 1) {
								if (fo.label == '+') {
										fo.num = (int)(fo.num * 1.3);
								} else if (fo.label == '-') {
										fo.num = (int)(fo.num * 1.5);
								} else if (fo.label == '*' || fo.label == '/') {
										fo.num = 0;
								}
								fo.num = (int)(fo.num * 1.2);
						} else if (symlevel == 2) {
								if (fo.label == '+') {
										fo.num = (int)(fo.num * 1.4);
								} else if (fo.label == '-') {
										fo.num = (int)(fo.num * 1.3);
								} else if (fo.label == '*') {
										fo.num = (int)(fo.num * 1.3);
								} else if (fo.label == '/') {
										fo.num = 0;
								}
						}
						// Every label, at any symlevel, is then divided by 2 - IALEVEL/10: IALEVEL
						// 0 halves the count, IALEVEL 10 keeps it. Example: at level 0 a '+' count
						// of 10 with IALEVEL 5 goes 10, 20, 24, then (int)(24 / 1.5) = 16.
						fo.num = (int)(fo.num / (2 - ((float)IALEVEL) / 10f));
				}
				
				// last_move marks the cells of the latest accepted move with '1'; both it and the
				// scratch board ah start blank so they exist before any save is read.
				last_move = new char[TAMANO_TABLERO][];
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						last_move [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								last_move [i] [j] = ' ';
						}
				}
				
				ah = new char[TAMANO_TABLERO][];
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						ah [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								ah [i] [j] = ' ';
						}
				}
				
				// A nonzero result from loading the saved match falls back to dealing a new game.
				if (loadGame ("single_player_match") != 0) {
						crear_partida ();
				}
		}
	
		/**
	 * Devuelve la lista de fichas del jugador
	 */
		public override List<char> getFichas (int me)
		{
				// Any id other than id_usuario1 gets fichas2; swap relies on this by passing
				// estado. The live list is returned, so callers that change it change the rack.
				if (me == id_usuario1) {
						return fichas1;
				}
				return fichas2;
		}
	
		/**
	 * Devuelve el número de fichas restantes que no están en posesión de los jugadores
	 */
		public override int getNumFichasRestantes ()
		{
				return fichas_restantes.Count;
		}
	
		/// <summary>
		/// Fills the bag with fo.num copies of each label, shuffles it, deals nine tiles
		/// alternately to each rack, adds one '=' to each and gives player 1 the first turn.
		/// </summary>
		private void crear_partida ()
		{
				ftablero = new char[TAMANO_TABLERO][];
				int i = 0;
				for (; i < TAMANO_TABLERO; i++) {
						ftablero [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								ftablero [i] [j] = ' ';
						}
				}
		
				fichas_restantes = new List<char> ();
		
				foreach (FichaOriginal fo in fichas_originales) {
						for (i = 0; i < fo.num; i++) {
								fichas_restantes.Add (fo.label);
						}
				}
		
				ExtensionMethods.MyExtensions.Shuffle (fichas_restantes);
		
				fichas1 = new List<char> ();
				fichas2 = new List<char> ();
				// Dealing takes the front of the bag eighteen times, so the bag needs at least 18
				// tiles or RemoveAt throws ArgumentOutOfRangeException.
				for (i = 0; i < 9; i++) {
						fichas1.Add (fichas_restantes [0]);
						fichas_restantes.RemoveAt (0);
						fichas2.Add (fichas_restantes [0]);
						fichas_restantes.RemoveAt (0);
				}
				fichas1.Add ('=');
				fichas2.Add ('=');
		
				// estado 1 means player 1 to move, 2 means player 2 to move, and 10 means the
				// match is over.
				estado = 1;
				puntos1 = 0;
				puntos2 = 0;
		
				lastpoints1 = 0;
				lastpoints2 = 0;
				passcount = 0;
				ultima_accion = "inicio";
		}
	
		private void finPartida ()
		{
				// estado 10 fails the turn checks in pass and post, and deserialize treats it as a
				// finished match.
				estado = 10;
				removeGame ("single_player_match");
		}
	
		/// <summary>
		/// Element-by-element copy, so post can strike tiles from the copy and commit it only once
		/// the move is accepted.
		/// </summary>
		private List<char> cloneList (List<char> orig)
		{
				List<char> res = new List<char> ();
				foreach (char c in orig) {
						res.Add (c);
				}
				return res;
		}
	
	
		public override int pass (int me)
		{
				// Only the player whose turn estado names may pass; anyone else, or any call after
				// the match has ended, gets 404.
				if (!(estado == 1 && me == id_usuario1) && !(estado == 2 && me == id_usuario2)) {
						return 404;
				}
		
				if (estado == 1) {
						lastpoints1 = 0;
				} else if (estado == 2) {
						lastpoints2 = 0;
				}
				ultima_accion = "pasa" + estado;
				// 3 - estado toggles between 1 and 2.
				estado = 3 - estado;
				passcount++;
				// post and swap reset passcount, so only consecutive passes count: player 1 passes
				// (1), the AI passes (2), and the match ends.
				if (passcount >= 2) {
						finPartida ();
				}
				// After finPartida estado is 10, so no AI thread starts once the match has ended.
				if (estado == 2) {
						this.startIA ();
				}
				// The save also runs after finPartida, so the stored state carries estado 10,
				// which deserialize answers by dealing a new match.
				saveGame ("single_player_match");
				return 0;
		}
	
		public override int resign (int me)
		{
				// There is no turn check, so either player may resign at any time; the tag records
				// the current turn, not the resigner.
				if (me == id_usuario1) {
						puntos1 = 0;
				} else if (me == id_usuario2) {
						puntos2 = 0;
				}
				ultima_accion = "resign" + estado;
				finPartida ();
		
				return 0;
		}
	
		/// <summary>
		/// Returns -1 for an empty list or one holding only '=', -2 when fewer than 10 tiles remain
		/// in the bag, and 0 on success. It acts on the rack of the player estado names, not on a
		/// player argument, and leaves the caller's fs empty.
		/// </summary>
		public override int swap (List<char> fs)
		{
				if (fs.Count < 1) {
						return -1;
				}
				if (this.getNumFichasRestantes () < 10) {
						return -2;
				}
		
				// Live rack of the player to move, edited in place.
				List<char> fichas_del_usuario = this.getFichas (estado);
				List<char> dejadas = GameLogic.getNewList ();
				// '=' is never exchanged; every copy is stripped before matching.
				while (fs.LastIndexOf('=')>-1) {
						fs.Remove('=');
				}
		
				if (fs.Count < 1) {
			return -1;
			}
				
				// Each pass moves at most one rack tile equal to fs[0]. If fs[0] is not on the
				// rack, nothing is removed and only count2 advances, so the cap of 20 ends the
				// loop. Example: fs = ['3','x'] with no 'x' on the rack moves the '3', spins on
				// 'x' until count2 reaches 20, and the swap goes ahead with one tile.
				for (int count2 = 0; fs.Count > 0 && count2 < 20; count2++) {
						foreach (char c in fichas_del_usuario) {
								if (c == fs [0]) {
										dejadas.Add (fs [0]);
										fichas_del_usuario.Remove (c);
										fs.RemoveAt (0);
										// The break leaves the foreach right after Remove, so the
										// enumerator is never advanced over the changed list.
										break;
								}
						}
				}
		
				// Returned tiles go back into the bag before the shuffle, so the player may draw
				// some of them again; the rack receives exactly as many tiles as it gave up.
				foreach (char c in dejadas) {
						fichas_restantes.Add (c);
				}
				fs.Clear ();
		
				ExtensionMethods.MyExtensions.Shuffle (fichas_restantes);
		
				for (int i = 0; i < dejadas.Count; i++) {
						fichas_del_usuario.Add (fichas_restantes [0]);
						fichas_restantes.RemoveAt (0);
				}
				// The turn scores zero but, unlike pass, passcount is reset, so a swap never
				// counts toward ending the match.
				if (estado == 1) lastpoints1 = 0; else lastpoints2 = 0;
				ultima_accion = "swap" + estado;
				estado = 3 - estado;
				passcount = 0;
		
				saveGame ("single_player_match");
		
				if (estado == 2) {
						this.startIA ();
				}
		
				dejadas.Clear();
		
				return 0;
		}
	
		public override void refreshGame ()
		{
		}
	
		/// <summary>
		/// Checks a move of tiles fs at xs[i], ys[i] for player me and returns 0 or an error code.
		/// The match fields change only after every check passes, apart from the scratch board ah.
		/// Codes: 404 wrong turn, 405 tile not on the rack, 501 empty move, 502-504 tiles not in
		/// one line, 522 lone tile with no neighbour, 505 occupied or repeated cell, 511 or 512 not
		/// connected, and 506, 523, 507, 560 or calcularFormula's own code when the formula checks
		/// fail.
		/// </summary>
		public override int post (List<char> fs, List<int> xs, List<int> ys, int me)
		{
				if (!(estado == 1 && me == id_usuario1) && !(estado == 2 && me == id_usuario2)) {
						return goToNextTurn (404);
				}
		
				int i, x, y, xx, yy;
				List<char> fa;
				bool contiene_p = false;
				bool esPrimera = false;
				int fscount = fs.Count;
				if (me == 1) {//Copiamos la lista. No hay que tocar la de la partida hasta estar seguros de que todo funciona
						fa = cloneList (fichas1); 
				} else {
						fa = cloneList (fichas2);
				}
		
				//Eliminamos todas nuestras fichas de la lista
				for (i = 0; i < fscount; i++) { 
						// Each placed tile must match a distinct rack tile, because it is removed
						// from fa as it is found: two '5' tiles against a single '5' on the rack
						// fail on the second with 405.
						char f = fs [i];
						int index = fa.IndexOf (f);
						if (index == -1) {
								return goToNextTurn (405);
						}
						if (f == '=') {
								contiene_p = true;
						}
						fa.RemoveAt (index);
				}
		
				if (fa.Count == 0) {
						//Si no quedan fichas de nuestro atril, hay bonus de 30 puntos
						esPrimera = true;
				}
		
				bool esPrimeraColocada = true;
				// ah becomes a fresh copy of ftablero, and esPrimeraColocada stays true only when
				// every cell is blank, meaning this is the opening move of the match.
				ah = new char[TAMANO_TABLERO][];
				for (i = 0; i < TAMANO_TABLERO; i++) {
						ah [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								ah [i] [j] = ftablero [i] [j];
								if (ah [i] [j] != ' ')
										esPrimeraColocada = false;
						}
				}
		
				if (fs.Count == 0) {//No hay ninguna ficha en la tirada. No es posible cambiar turno sin tirar o pasar
						return goToNextTurn (501);
				}
				// xs and ys are read at the same indexes as fs, so they must be at least as long
				// as fs.
				int nx = xs [0];
				int ny = ys [0];
				bool orientacion = false; //true:vertical, false:horizontal
				// Several tiles take their orientation from the first two. A single tile takes it
				// from an existing neighbour, x-1 or x+1 giving true before y-1 or y+1 giving
				// false, and a lone tile with no neighbour is rejected with 522.
				if (fs.Count > 1) {
						xx = xs [1];
						yy = ys [1];
						// Example: (4,2) and (4,5) share x, so orientacion is false and every
						// further tile must also have x = 4, or 504 comes back.
						if (xx == nx) {//Decide vertical u horizontalmente la orientación de la tirada
								orientacion = false;
						} else if (yy == ny) {
								orientacion = true;
						} else {
								return goToNextTurn (502);
						}
				
						for (i = 1; i < fs.Count; i++) { //Comprobar que la tirada está en una misma línea
								x = xs [i];
								y = ys [i];
								if (orientacion) {
										if (ny != y) {
												return goToNextTurn (503);
										}
								} else {
										if (nx != x) {
												return goToNextTurn (504);
										}
								}
						}
				} else if (nx > 0 && ah [nx - 1] [ny] != ' ') {
						orientacion = true;
				} else if (nx < 14 && ah [nx + 1] [ny] != ' ') {
						orientacion = true;
				} else if (ny > 0 && ah [nx] [ny - 1] != ' ') {
						orientacion = false;
				} else if (ny < 14 && ah [nx] [ny + 1] != ' ') {
						orientacion = false;
				} else {
						return goToNextTurn (522);
				}
		
				bool esCentral = false;
		
				// 511 reports a move touching no existing tile; 512 replaces it when the board was
				// empty and a tile missed the centre.
				int err_toque = 511;
		
				for (i = 0; i < fs.Count; i++) { //Prepara el tablero para la comprobacion con nuestras nuevas fichas incluidas
						x = xs [i];
						y = ys [i];
						bool libre = (ah [x] [y] == ' ');
						if (!libre)
								return goToNextTurn (505);
						// This condition reduces to esPrimeraColocada && !esCentral, so on an
						// empty board the move passes only if one tile lands on (7,7). The
						// neighbour checks below read ah before the new tiles are written, so on
						// later turns a move counts as connected when any of its tiles borders a
						// tile already on the board.
						if ((esCentral || esPrimeraColocada) && !esCentral) {
								if (x == 7 && y == 7) {
										esCentral = true;
								} else {
										err_toque = 512;
								}
						}
						if (!esCentral && x > 0 && ah [x - 1] [y] != ' ')
								esCentral = true;
						if (!esCentral && x < 14 && ah [x + 1] [y] != ' ')
								esCentral = true;
						if (!esCentral && y > 0 && ah [x] [y - 1] != ' ')
								esCentral = true;
						if (!esCentral && y < 14 && ah [x] [y + 1] != ' ')
								esCentral = true;
				}
		
				if (!esCentral) { //Tirada inválida
						return goToNextTurn (err_toque);
				}
		
				for (i = 0; i < fs.Count; i++) { //Pone la tirada en el tablero
						x = xs [i];
						y = ys [i];
						// The earlier check saw only old tiles; this one also catches two entries
						// of the move sharing a cell, because the first of them has already been
						// written into ah.
						if (ah [x] [y] != ' ') { //POST inválido: Tira sobre fichas ya existentes
								return goToNextTurn (505);
						}
						ah [x] [y] = fs [i];
				}
		
		
				//Dice si la palabra es correcta
				x = xs [0];
				y = ys [0];
		
				// buscarIgualAnterior, run from the first tile in the move's orientation, gives
				// the start cell for calcularFormula; a null result means 506.
				int[] esquina = buscarIgualAnterior (x, y, orientacion);
		
				if (esquina == null) {
						return goToNextTurn (506);
				}
				x = esquina [0];
				y = esquina [1];
				FormulaResult fr = calcularFormula (x, y, orientacion);
				if (fr.result == 1) { //Fórmula correcta (Maximo de segmento)
						// A valid main line is still rejected with 523 unless fr.count equals the
						// number of tiles sent.
						if (fr.count != fs.Count) {
								return goToNextTurn (523);
						}
						int total_points = fr.points;
						bool todo_correcto = true;
						for (i = 0; i < fs.Count && todo_correcto; i++) { //Busca otras fórmulas que no sean la principal
								x = xs [i];
								y = ys [i];
								int[] ii = buscarIgualAnterior (x, y, !orientacion);
								int[] ss = buscarIgualSiguiente (x, y, !orientacion);
								// For each new tile, the cross line through it is bounded by
								// buscarIgualAnterior and buscarIgualSiguiente, and d is the
								// Manhattan distance between the two ends. Example: ends (3,5) and
								// (3,8) give d = 3, so that line is checked and its points are
								// added; a d of 2 or less is skipped.
								int d = Mathf.Abs (ss [0] - ii [0]) + Mathf.Abs (ss [1] - ii [1]);
				
								if (d > 2) {//Existe un string de long 3 o más
										x = ii [0];
										y = ii [1];
										fr = calcularFormula (x, y, !orientacion);
										if (fr.result != 1) { //No existe una fórmula válida
												todo_correcto = false;
										} else {
												total_points += fr.points;
										}
								}
						}
						if (!todo_correcto) {
								return goToNextTurn (507);
						}
						//Fórmula correcta de punto a punto, se puede poner
						if (esPrimera) { // Bonus de un escala
								total_points += 30;
						}
		
						// fr_i is the bag size before refilling; it decides both whether '=' is
						// given back and how many tiles are drawn.
						int fr_i = fichas_restantes.Count;
			
						// After this loop contiene_p is true only when no '=' remains among the
						// rack's leftover tiles.
						contiene_p = true;
						List<char> fa_new = cloneList (fa);
			
						foreach (char p in fa) {
								if (p == '=')
										contiene_p = false;
								// el .NET 2.0 no permite remove a partir de una lista ya iniciada
								int index = fa_new.IndexOf (p);
								if (index == -1) {	
										return goToNextTurn (405);
								}
								fa_new.RemoveAt (index);
						}
			
						if (contiene_p) {//Si no queda '=' en el atril, añadimos uno
							// '=' is given back unless both the rack and the bag are empty; in
							// that case fa stays empty and the end-of-match test below fires.
							if (fa.Count > 0 || (fa.Count == 0 && fr_i > 0)) {
									fa.Add ('=');
							}
						}
			
						// The rack is refilled up to ten tiles, limited by the bag. Example: 4
						// leftover tiles plus the returned '=' make 5, and with 3 tiles in the bag
						// nf = min(5, 3) = 3, leaving 8 on the rack.
						int nf = Mathf.Min (10 - fa.Count, fr_i);
						for (i = 0; i < nf; i++) { //Inserta el número de fichas adecuado en la lista del usuario
								char f = fichas_restantes [0];
								fichas_restantes.RemoveAt (0);
								fa.Add (f);
						}
						List<char> fa2 = null;
						int cui = 0;
						// Commit point: fa replaces the mover's rack and the points are added; fa2
						// and cui name the opponent for the end-of-match penalty.
						if (estado == 1) {
								fichas1 = fa;
								puntos1 += total_points;
								lastpoints1 = total_points;
								fa2 = fichas2;
				cui = 2;
						} else {
								fichas2 = fa;
								puntos2 += total_points;
								lastpoints2 = total_points;
								fa2 = fichas1;
				cui = 1;
						}
						ultima_accion = "tira" + estado;
						estado = 3 - estado;
						// Example: an opponent left holding tiles worth 3 and 5 by getPointsFicha
						// loses 8, and lastpoints shows -8. A mover left with only '=' also ends
						// the match, which happens when everything else was played and the bag was
						// empty.
						if (fa.Count == 0 || (fa.Count == 1 && fa [0] == '=')) { //Ha acabado, restamos al rival los puntos de sus fichas
								int negativo = 0;
								foreach (char c in fa2) {
										negativo += getPointsFicha (c);
								}
								if (cui == 1) {
										puntos1 -= negativo;
										lastpoints1 = -negativo;
								} else {
										puntos2 -= negativo;
										lastpoints2 = -negativo;
								}

								// finPartida sets estado 10, so the AI check below starts no
								// thread after the last move.
								finPartida();
						}
			
						// last_move is rebuilt blank, so only this move's cells carry '1'.
						last_move = new char[TAMANO_TABLERO][];
						for (int ii = 0; ii < TAMANO_TABLERO; ii++) {
								last_move [ii] = new char[TAMANO_TABLERO];
								for (int j = 0; j < TAMANO_TABLERO; j++) {
										last_move [ii] [j] = ' ';
								}
						}
			
						for (i = 0; i < fs.Count; i++) { //Pone la tirada en el tablero
								x = xs [i];
								y = ys [i];
								// ftablero changes only here, after every check; all validation
								// above worked on ah.
								ftablero [x] [y] = fs [i];
								last_move [x] [y] = '1';
						}
						passcount = 0;
			
						tablero_iniciado = true;
			
						//INICIAR LA IA!
						if (estado == 2) {
								this.startIA ();
						}
			
						// goToNextTurn(0) saves the match, while the error returns above skip
						// saving.
						return goToNextTurn (0);
				}

				if (fr.result == 0) { //Existe una palabra en diagonal entre las fichas o a una distancia mayor de 1 entre fichas
						return goToNextTurn (560);
				}
				// Any other calcularFormula result goes back to the caller unchanged as the error
				// code.
				return goToNextTurn (fr.result);
		}
	
		/// <summary>
		/// Saves only when result is 0 and returns the code unchanged, so a rejected move leaves
		/// the saved match as it was.
		/// </summary>
		private int goToNextTurn (int result)
		{
				if (result == 0) {
						saveGame ("single_player_match");
				}
		
				return result;
		}
		
		/// <summary>
		/// runIA runs on its own thread so the caller returns at once; runIA ends by setting
		/// refresh.
		/// </summary>
		private void startIA ()
		{
				Thread mythread = new Thread (new ThreadStart (this.runIA));
				mythread.Start ();
		}
		
		/// <summary>
		/// Plays player 2's turn. It builds the board and rack as '\0'-terminated char arrays for
		/// CIa, waits out the minimum turn time, rescores each candidate in ia.sols on a board
		/// copy, and plays one of the positive-scoring candidates through post, falling back to
		/// swap or pass.
		/// </summary>
		private void runIA()
		{	
				        // The opponent's turn lasts at least three seconds: OADate counts in days,
				        // so both times are turned into seconds before sleeping out the rest.
				        double t1 = DateTime.Now.ToOADate() * 86400;

				        // charMatrixToString joins the board row by row with no separators, so the
				        // array holds TAMANO_TABLERO squared characters plus the '\0'.
				        string board = string.Empty;
				        string afichas = string.Empty;
				        board= charMatrixToString(this.ftablero);
				        board+='\0';
				        foreach(char c in fichas2)
				        {
				                afichas+=c;
				        }
				        afichas+='\0';

				        try{
				                // The third argument is true while no move has been accepted yet
				                // in the match.
				                this.ia = new CIa(board.ToCharArray(),afichas.ToCharArray(),!this.tablero_iniciado);
				        }catch(Exception)
				        {
				        }

					double t2 = DateTime.Now.ToOADate() * 86400;

					// Example: if building CIa took 1.2 s, Thread.Sleep gets (int)((3 - 1.2) *
					// 1000) = 1800 ms.
					if ((t2 - t1) < 3) {
							Thread.Sleep((int)((3 - (t2 - t1)) * 1000));
					}

				        try{
				                for(int i=0; i< this.ia.sols.pos; i++)
				                {
				                        // Each candidate is written onto its own copy, so ftablero
				                        // is untouched while scoring.
				                        char[][] copyCharMatrix = cloneMatrix(this.ftablero);
				                        CPunto t = new CPunto(this.ia.sols.lista_espacios[i].start);
				                        bool vertical = this.ia.sols.lista_espacios[i].orientacion == 0;

				                        int z = 0;
				                        // ristra is laid from start one cell at a time, with y
				                        // advancing when orientacion is 0 and x otherwise. Spaces
				                        // keep the cell already there, and the walk stops at '\0',
				                        // at the board edge or at the end of ristra.
				                        while(this.ia.sols.lista_espacios[i].ristra[z]!= '\0'&&t.x < TAMANO_TABLERO && t.y< TAMANO_TABLERO)
				                        {
				                                if(this.ia.sols.lista_espacios[i].ristra[z] !=' ')
				                                        copyCharMatrix[t.x][t.y] = this.ia.sols.lista_espacios[i].ristra[z];
				                                if(vertical )
				                                        t.y +=1;
				                                else
				                                        t.x+=1;
				                                z+=1;
				                                if (this.ia.sols.lista_espacios[i].ristra.Length <= z) {
				                                        break;
				                                }
				                        }

				                        FormulaResult fr = calcularFormula(this.ia.sols.lista_espacios[i].start.x,
				                                                           this.ia.sols.lista_espacios[i].start.y,
				                                                           vertical, copyCharMatrix);

				                        // Only candidates that calcularFormula accepts get a new
				                        // puntos; the rest keep the value they already held.
				                        if (fr.result == 1)
				                        {
				                                this.ia.sols.lista_espacios[i].puntos = fr.points;
				                        }
				                }
				        }
				        catch(Exception)
				        {
				        }
				        ia.sols.sortPoints();

				        int max_pos = 0;
				        // max_pos counts entries from the front while puntos is above zero, so it
				        // relies on sortPoints putting every positive score first.
				        while(ia.sols.lista_espacios[max_pos].puntos >0)
				        {
				                max_pos+=1;
				        }

				        // swap receives a copy of the rack, because swap empties the list it is
				        // given; when swap refuses, for instance with fewer than 10 tiles in the
				        // bag, the AI passes instead.
				        if(max_pos == 0)
				        {
				                //Sin jugadas válidas: cambia todas las fichas
				                if (swap (GameLogic.copyCharList (this.getFichas (2))) != 0)
				                        this.pass (2);
				                this.refresh = true;
				                return;
				        }

				        List<char> fichas_ia = GameLogic.getNewList();
				        List<int> xs_ia = GameLogic.getNewListInt();
				        List<int> ys_ia = GameLogic.getNewListInt();

				        //Hacemos lo del porcentaje
				        int index;
				        int x, y, xx, yy;

				        // A higher IALEVEL moves the choice toward the front of the sorted list.
				        // Example: max_pos 8 with IALEVEL 5 gives (int)(5 * 8 / 10) = 4, then 8 -
				        // 4 - 1 = 3; IALEVEL 10 gives -1, clamped to 0; IALEVEL 0 gives 7, the
				        // last positive entry.
				        index = (int)(IALEVEL * (float) max_pos / 10);
				        index = max_pos - index - 1;
				        if(index < 0)
				                index = 0;
				        else if(index > max_pos -1)
				                index = max_pos - 1;

				        if (ia.sols.lista_espacios [index] != null) {
				                CEspacioLibre hh = ia.sols.lista_espacios [index];
				                xx = hh.start.x;
				                yy = hh.start.y;
				                // Cells holding a space in ristra are already on the board and are
				                // skipped, so only new tiles and their coordinates reach post; the
				                // stepping matches the scoring walk above.
				                for (int j = 0; j < hh.EspacioLibre_length (); j++) {
				                        if (hh.ristra [j] != ' ') {
				                                fichas_ia.Add (hh.ristra [j]);
				                                xs_ia.Add (xx);
				                                ys_ia.Add (yy);
				                        }
				                        if (hh.orientacion == 0)
				                                yy += 1;
				                        else
				                                xx += 1;
				                }

				                // post runs as player 2 while estado is still 2, and a rejected
				                // move becomes a pass so the turn still moves on.
				                int p = this.post (fichas_ia, xs_ia, ys_ia, 2);
				                if (p != 0) {
							this.pass (2);
				                }
				        } else {
				                //No hay ni pasao... pass
				                this.pass (2);
				        }

				        // refresh is set once the AI's action has been applied.
				        this.refresh = true;
				}
	
		/// <summary>
		/// Row-major concatenation of the board, one character per cell, with no separators.
		/// </summary>
		public string charMatrixToString (char[][] input)
		{
				string res = string.Empty;
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								res += input [i] [j];
						}
				}
				return res;
		}
	
		/// <summary>
		/// Same order as charMatrixToString, with a newline after each row.
		/// </summary>
		public string printMatrixToString (char[][] input)
		{
				string res = string.Empty;
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								res += input [i] [j];
						}
						res += '\n';
				}
				return res;
		}
	
		/// <summary>
		/// Every row goes into a new array, so writes to the result never reach the input board.
		/// </summary>
		public char[][] cloneMatrix (char[][] input)
		{
				char[][] res = new char[TAMANO_TABLERO][];
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						res [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								res [i] [j] = input [i] [j];
						}
				}
		
				return res;
		}

		/// <summary>
		/// Stores scalar fields directly and booleans as 1 or 0. The board, last_move, both racks
		/// and the bag become comma-separated characters with the trailing comma removed, and the
		/// hashtable is encoded with MiniJSON.
		/// </summary>
		public override string serialize ()
		{
				Hashtable h = new Hashtable ();
				h ["estado"] = this.estado;
				h ["id_usuario1"] = this.id_usuario1;
				h ["id_usuario2"] = this.id_usuario2;
				h ["puntos1"] = this.puntos1;
				h ["puntos2"] = this.puntos2;
				h ["alias1"] = this.alias1;
				h ["alias2"] = this.alias2;
				h ["lastpoints1"] = this.lastpoints1;
				h ["lastpoints2"] = this.lastpoints2;
				h ["passcount"] = this.passcount;
				h ["IALEVEL"] = this.IALEVEL;
				h ["refresh"] = this.refresh ? 1 : 0;
				h ["ultima_accion"] = this.ultima_accion;
				h ["tablero_iniciado"] = this.tablero_iniciado ? 1 : 0;
		
				string s1 = string.Empty;
				string s2 = string.Empty;
				string s3 = string.Empty;
				string s4 = string.Empty;
				string s5 = string.Empty;// Ultimo movimiento
				// Row-major, the same order deserialize reads back.
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								s1 += this.ftablero [i] [j] + ",";
						}
				}
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								s5 += this.last_move [i] [j] + ",";
						}
				}
		
				foreach (char c in this.fichas1) {
						s2 += c + ",";
				}
				foreach (char c in this.fichas2) {
						s3 += c + ",";
				}
				foreach (char c in this.fichas_restantes) {
						s4 += c + ",";
				}
		
				// An empty list leaves its string empty, which deserialize reads back as an empty
				// list.
				if (s1.Length > 0)
						s1 = s1.Remove (s1.Length - 1);
				if (s5.Length > 0)
						s5 = s5.Remove (s5.Length - 1);
				if (s2.Length > 0)
						s2 = s2.Remove (s2.Length - 1);
				if (s3.Length > 0)
						s3 = s3.Remove (s3.Length - 1);
				if (s4.Length > 0)
						s4 = s4.Remove (s4.Length - 1);
		
				h ["tablero"] = s1;
				h ["fichas1"] = s2;
				h ["fichas2"] = s3;
				h ["fichas_restantes"] = s4;
				h ["last_move"] = s5;
		
				string serial = MiniJSON.JsonEncode (h);
		
				return serial;
		}
	
		/// <summary>
		/// Returns 0 after restoring every field, -1 for undecodable data, -2 for a board with
		/// fewer than 225 entries, or a distinct negative code between -3 and -22 for the first
		/// missing key.
		/// </summary>
		public override int deserialize (string data)
		{
				Hashtable h = (Hashtable)MiniJSON.JsonDecode (data);
		
				if (h == null) {
						return -1;
				}
		
				if (!h.ContainsKey ("estado")) {
						return -3;
				}
				if (!h.ContainsKey ("id_usuario1"))
						return -4;
				if (!h.ContainsKey ("id_usuario2"))
						return -5;
				if (!h.ContainsKey ("tablero")) {
						return -6;
				}
				if (!h.ContainsKey ("puntos1"))
						return -7;
				if (!h.ContainsKey ("puntos2"))
						return -8;
				if (!h.ContainsKey ("alias1"))
						return -9;
				if (!h.ContainsKey ("alias2"))
						return -10;
				if (!h.ContainsKey ("lastpoints1"))
						return -12;
				if (!h.ContainsKey ("lastpoints2"))
						return -13;
				if (!h.ContainsKey ("last_move"))
						return -14;
				if (!h.ContainsKey ("passcount"))
						return -15;
				if (!h.ContainsKey ("ultima_accion"))
						return -16;
				if (!h.ContainsKey ("fichas1")) {
						return -17;
				}
				if (!h.ContainsKey ("fichas2")) {
						return -18;
				}
				if (!h.ContainsKey ("fichas_restantes")) {
						return -19;
				}
				if (!h.ContainsKey ("IALEVEL")) {
						return -20;
				}
				if (!h.ContainsKey ("refresh")) {
						return -21;
				}
				if (!h.ContainsKey ("tablero_iniciado")) {
						return -22;
				}
		
				// A saved finished match is discarded and a new one is dealt, and -1 is returned
				// instead of loading it.
				if ((int)h ["estado"] == 10) {
			//Si está acabada la partida, la relanzamos
						removeGame("single_player_match");
						crear_partida();
						return -1;
				}
		
				this.estado = (int)h ["estado"];
				this.id_usuario1 = (int)h ["id_usuario1"];
				this.id_usuario2 = (int)h ["id_usuario2"];
				this.puntos1 = (int)h ["puntos1"];
				this.puntos2 = (int)h ["puntos2"];
				this.alias1 = (string)h ["alias1"];
				this.alias2 = (string)h ["alias2"];
				this.lastpoints1 = (int)h ["lastpoints1"];
				this.lastpoints2 = (int)h ["lastpoints2"];
				this.passcount = (int)h ["passcount"];
				this.IALEVEL = (int)h ["IALEVEL"];
				this.refresh = (int)h ["refresh"] == 1;
				this.ultima_accion = (string)h ["ultima_accion"];
				this.tablero_iniciado = (int)h ["tablero_iniciado"] == 1;
		
				this.ftablero = new char[TAMANO_TABLERO][];
				this.last_move = new char[TAMANO_TABLERO][];
		
				string[] tab = ((string)h ["tablero"]).Split (',');
				string[] fi1 = ((string)h ["fichas1"]).Split (',');
				string[] fi2 = ((string)h ["fichas2"]).Split (',');
				string[] fir = ((string)h ["fichas_restantes"]).Split (',');
				string[] lm = ((string)h ["last_move"]).Split (',');
		
				// Only the board's entry count is checked; each entry contributes its first
				// character.
				if (tab.Length < 225) {
						return -2; //Longitud del array incorrecta
				}
		
				int k = 0;
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						this.ftablero [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								char c = tab [k++] [0];
								this.ftablero [i] [j] = c;
						}
				}
		
				k = 0;
				for (int i = 0; i < TAMANO_TABLERO; i++) {
						this.last_move [i] = new char[TAMANO_TABLERO];
						for (int j = 0; j < TAMANO_TABLERO; j++) {
								char c = lm [k++] [0];
								this.last_move [i] [j] = c;
						}
				}

				// Split returns at least one entry, so these blocks run for any string; the Length
				// test inside skips empty entries, so an empty rack or bag loads as an empty list.
				if (fi1.Length > 0) {
						if (this.fichas1 != null) {
								this.fichas1.Clear ();
						} else {
								this.fichas1 = new List<char> ();
						}
						for (int i = 0; i < fi1.Length; i++) {
								if (fi1 [i].Length > 0)
										this.fichas1.Add (fi1 [i] [0]);
						}
				}
		
				if (fi2.Length > 0) {
						if (this.fichas2 != null) {
								this.fichas2.Clear ();
						} else {
								this.fichas2 = new List<char> ();
						}
						for (int i = 0; i < fi2.Length; i++) {
								if (fi2 [i].Length > 0)
										this.fichas2.Add (fi2 [i] [0]);
						}
				}
		
				if (fir.Length > 0) {
						if (this.fichas_restantes != null) {
								this.fichas_restantes.Clear ();
						} else {
								this.fichas_restantes = new List<char> ();
						}
						for (int i = 0; i < fir.Length; i++) {
								if (fir [i].Length > 0)
										this.fichas_restantes.Add (fir [i] [0]);
						}
				}
		
				// A match saved during the AI's turn resumes by starting runIA again.
				if (this.estado == this.id_usuario2) {
						this.startIA ();
				}
		
				return 0;
		
		}
	
		public override void loadTablero ()
		{

		}
}
