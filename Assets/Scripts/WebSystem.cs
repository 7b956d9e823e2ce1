using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>The online session: the server's address, the signed-in user and the open match.</summary>
public class WebSystem
{
	/// <summary>From the GAME_SERVER_URL setting.</summary>
	public static string baseURL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5000").TrimEnd('/') + "/";
	public static string UID = string.Empty;
	public static string alias = string.Empty;
	public static int id_usuario;
	public static int id_partida;
	public static bool is_facebook;

	/// <summary>The request signature the server checks: MD5 of both values, in hex.</summary>
	public static string calculateKey(string a, string b)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(a + b));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}
	}

	/// <summary>After sign-in: how to play the first time, the game list after.</summary>
	public static void startGame()
	{
		if (PlayerPrefs.GetInt("TutorialDone", 0) == 0) Application.LoadLevel("Tutorial");
		else Application.LoadLevel("GameList");
	}
}
