/*
 * Models one letter tile with its grid position and status, plus static layout metrics that
 * getRect reads for every tile. getRect maps the status to a screen rect: rack tiles use bw2 and
 * sep2 below fichero_top, and placed or hint tiles use bw and sep times scale. Tutorial tiles add
 * the board offset, and a floating tile is centred on x,y as pixels. drawFicha tints the tile by
 * status and draws it. setStatus saves the position when a drag starts so returnPrev can restore
 * it.
 */
using UnityEngine;

[System.Serializable]
public partial class Ficha {
	[System.NonSerialized] public static float   bw;
	[System.NonSerialized] public static float   sep;
	[System.NonSerialized] public static float   bw2;
	[System.NonSerialized] public static float   sep2;
	[System.NonSerialized] public static float   main_w;
	[System.NonSerialized] public static float   tablero_top;
	[System.NonSerialized] public static float   tablero_left;
	[System.NonSerialized] public static float   fichero_top;
	[System.NonSerialized] public static float   scale;
	[System.NonSerialized] public static Texture[] tex_fichas;

	[System.NonSerialized] public static float fixed_scale = 1.6f;

	public Rect  		rect;
	public char  		tipo;
	public StatusType   status;
	public int 		 	x;
	public int  		y;
	public bool 		es_user;
	public bool 		es_last_move;
	
	public Color 		col_trans;
	public Color 		col_normal;
	public Color 		col_colocada;
	public Color 		col_last;
	public Color 		col_swap;
	public Color 		col_hint;

	public int 			x_prev;
	public int  		y_prev;
	public StatusType   	status_prev;
	
	public System.DateTime start_time;
	public float appear_phase;
	
	private int 			ind;
	
	[System.NonSerialized] public static bool first_hint = true;
	
	public Ficha(char t, int xp, int yp) {
		x = xp;
    		y = yp;
		tipo = t;
		rect = new Rect(0, 0, 1, 1);
		status = StatusType.esperando;
		es_user = true;
		es_last_move = false;
		ind = getIndex();
		start_time = System.DateTime.Now;
		
		col_trans = new Color(1, 1, 1, .7f);
		col_normal = new Color(1, 1, 1, 1);
		col_colocada = new Color(1, .6f, .4f, 1);
		col_last = new Color(1, .8f, .8f, 1);
		col_swap = new Color(.95f, .7f, .4f, 1);
		col_hint = new Color(1, 1, 1, 1);
	}

	public virtual Rect getRect() {
		if (status == StatusType.esperando || status == StatusType.swapping) {
		    	rect.x = sep2 + x*(bw2+sep2) + Styles.wpx*5;
		    	rect.y = fichero_top + y*(bw2+sep2);
		    	rect.width = bw2;
		    	rect.height = bw2;
        	} else if (status == StatusType.colocada || status == StatusType.hint) {
			// For example, sep 2, bw 30, x 3 and scale 1.5 give (2 + 3*32)*1.5 = 147.
			rect.x = (sep + x*(bw+sep)) * scale;
		    	rect.y = (sep + y*(bw+sep)) * scale;
		    	rect.width = bw*scale;
		    	rect.height = bw*scale;
		    	
		    	if (first_hint && status == StatusType.hint) {
				// cos(t*4+π/2) runs from -1 to 1, so the lift ranges from 0 to a fifth of the tile
				// height, bobbing the hint upward.
				rect.y -= (Mathf.Cos(Time.time*4 + Mathf.PI/2)*rect.height*.1f + rect.height*.1f);
		    	}
		} else if (status == StatusType.tutorial) {
			rect.x = tablero_left + sep + x*(bw+sep);
		    	rect.y = tablero_top + sep + y*(bw+sep);
		    	rect.width = bw;
		    	rect.height = bw;
        	} else if (status == StatusType.flotando) {
			rect.x = x - bw2/2;
		    	rect.y = y - bw2/2;
		    	rect.width = bw2;
		    	rect.height = bw2;
		}
		return rect;
    	}
    	
    	public static float getCoordX(float x, float w) {
	    return (sep + x*(bw+sep) + bw/2 - w) * scale;
    	}
    	
    	public static float getCoordY(float y) {
	    return (sep + y*(bw+sep)) * scale;
    	}

	public virtual void drawFicha() {
		Rect rect2 = getRect();

	    	if (status == StatusType.flotando) {
			GUI.color = col_trans;
	    	} else if (status == StatusType.swapping) {
			GUI.color = col_swap;
		} else if (status == StatusType.hint) {
			GUI.color = col_hint;
			
			if (first_hint) {
				// Alpha pulses between 0.6 and 1.0. first_hint is static and set false after this
				// draw, so the pulse and the bob in getRect apply only while it is still true.
				float aux = .6f + (Mathf.Sin(Time.time*4)+1)/2*.4f;
				Color new_col = GUI.color;
				new_col.a = aux;
				GUI.color = new_col;
				}else{
				float aux = .6f;
				Color new_col = GUI.color;
				new_col.a = aux;
				GUI.color = new_col;
			}
			
			first_hint = false;
			
		} else if (status == StatusType.colocada && es_user) {
			GUI.color = col_colocada;
		} else if (status == StatusType.colocada && es_last_move) {
			GUI.color = col_last;
			var diff = System.DateTime.Now.Subtract(start_time);
			if (diff.TotalSeconds<1) {
				// Integer Random.Range excludes its upper bound, giving -1, 0 or 1 pixels of
				// jitter during the first second after construction.
				rect2.x+=Random.Range(-1,2);
				rect2.y+=Random.Range(-1,2);
			}
		} else if (status == StatusType.tutorial) {
			if (appear_phase > 0) {
				float aux = appear_phase;
				Color new_col = GUI.color;
				new_col.a = aux;
				GUI.color = new_col;
				
				// For example, appear_phase 0.5 draws the tile at half alpha, raised by half a
				// tile; at 1 it sits in place, opaque.
				rect2.y -= (1-appear_phase)*bw;
			}
	    	} else {
			GUI.color = col_normal;
	    	}

	    	GUI.DrawTexture(rect2, tex_fichas[ind]);

	    	const float opacity = 1;
	    	Color color = GUI.color;
		color.a = opacity;
		GUI.color = color;
	    	GUI.color = col_normal;
    	}
    	
    	public virtual void returnPrev() {
		this.x = x_prev;
		this.y = y_prev;
	}
	
	public virtual void setStatus(StatusType ns) {
        	// Only entering flotando saves the position, so returnPrev restores where the drag
        	// began.
        	if (ns == StatusType.flotando) {
			x_prev = this.x;
		    	y_prev = this.y;
		}
		
		status_prev = this.status;
		this.status = ns;
    	}
}
