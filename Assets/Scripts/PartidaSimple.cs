/*
 * Data record for one match summary, built from a parsed JSON hashtable, that can also load the
 * opponent's Facebook picture. parse fills the fields. loadPicture records which user is viewing
 * and loads the picture once. loadPictureRun finds the rival's Facebook id, reads cached bytes or
 * downloads and caches them, and decodes them into a texture.
 */
using UnityEngine;
using Boo.Lang;
using System.Collections;
[System.Serializable]
public class PartidaSimple {
	public int id_partida;
	public int estado;
	public int id_usuario1;
	public int id_usuario2;
	public int me;
	public string usuario1;
	public string usuario2;
	public long tiempo;
	public int puntos1;
	public int puntos2;
	public int lastpoints1;
	public int lastpoints2;
	public string ultima_accion;
	public long fb1;
	public long fb2;
	public Texture picture;
	
	public static PartidaSimple parse(Hashtable p) {
		PartidaSimple o = new PartidaSimple();
		// These ids are cast to string, so they must arrive as strings; the later fields go
		// through ToString and also accept numbers.
		o.id_partida = int.Parse((string)p["id_partida"]);
		o.estado = int.Parse((string)p["estado"]);
		o.id_usuario1 = int.Parse((string)p["id_usuario1"]);
		o.id_usuario2 = int.Parse((string)p["id_usuario2"]);
		o.fb1 = long.Parse(p["fb1"].ToString());
		o.fb2 = long.Parse(p["fb2"].ToString());
		o.usuario1 = p["usuario1"].ToString();
		o.usuario2 = p["usuario2"].ToString();
		o.ultima_accion = p["ultima_accion"].ToString();
		// A missing key gives null, so the field defaults to zero. Points are parsed as long and
		// then cast to int.
		if(p["time"]==null) o.tiempo = 0; else o.tiempo = long.Parse(p["time"].ToString());
		if(p["puntos1"]==null) o.puntos1 = 0; else o.puntos1 = (int)long.Parse(p["puntos1"].ToString());
		if(p["puntos2"]==null) o.puntos2 = 0; else o.puntos2 = (int)long.Parse(p["puntos2"].ToString());
		if(p["lastpoints1"]==null) o.lastpoints1 = 0; else o.lastpoints1 = (int)long.Parse(p["lastpoints1"].ToString());
		if(p["lastpoints2"]==null) o.lastpoints2 = 0; else o.lastpoints2 = (int)long.Parse(p["lastpoints2"].ToString());
		o.picture = null;
		return o;
	}
	
	public virtual void loadPicture(int me) {
		this.me = me;
		// A non-null picture means it has already been loaded, so later calls only update me.
		if(picture!=null) return;
		loadPictureRun();
	}
	
	/// <summary>
	/// Returns the other player's Facebook id, or 0 if me is neither player or the rival lacks an
	/// id. For example, with me=7, id_usuario1=7, id_usuario2=12 and fb2=555, the result is 555.
	/// </summary>
	public virtual long getIdRivalFB(int me) {
		long idRival = 0;
		if(me == id_usuario1 && fb2>0 && id_usuario2>0) idRival = fb2;
		else if(me == id_usuario2 && fb1>0 && id_usuario1>0) idRival = fb1;
		return idRival;
	}
	
	public virtual void loadPictureRun(){
		long idRival = getIdRivalFB(me);
		if(idRival > 0) {
			byte[] pictureBytes = mobileIntegration.loadTextureCache(string.Empty+idRival);
			if(pictureBytes==null) {
				pictureBytes = HTTPRequest.getResponseBytes("http://graph.facebook.com/"+idRival+"/picture?width=150&height=150");
				mobileIntegration.saveTextureCache(string.Empty+idRival, pictureBytes);
			}
			// The 4x4 size is only initial, because LoadImage resizes the texture to the decoded
			// image.
			Texture2D pictureTexture = new Texture2D(4, 4);
			pictureTexture.LoadImage(pictureBytes);
			picture = pictureTexture;
		}
	}
}
