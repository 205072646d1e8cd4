/*
 * Holds the one selected TeamData and moves it to and from disk. SaveToDisk serializes it once and
 * writes it to each slot, as an HS256-signed JWT or as plain JSON; slots with format None get
 * nothing. LoadFromDisk prefers the launcher's override path, read as plain JSON. Otherwise it
 * tries the slots in order and keeps the first that decodes. When no slot file exists or all fail,
 * it builds a base team of two rookies. Both methods install the MiniJSON serializer first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

internal class SaveDetails{
	public string Path{get;set;}
	public SaveFormat Format{get;set;}
}

/// <summary>
/// Deserialize only casts MiniJSON's parsed result, so asking for any T other than that object's
/// actual type throws InvalidCastException.
/// </summary>
internal class MiniJsonSerializer:JWT.IJsonSerializer{
	public string Serialize(object obj){
		return MiniJSON.Json.Serialize(obj);
	}
	public T Deserialize<T>(string json){
		return (T)MiniJSON.Json.Deserialize(json);
	}
}

public static class TeamManager {

	public static TeamData Selected { get; private set; }

	static List<SaveDetails> _saves = new List<SaveDetails>{
		new SaveDetails{Path = Application.persistentDataPath + "/save1.dat", Format = SaveFormat.Jwt},
		new SaveDetails{Path = Application.persistentDataPath + "/save2.dat", Format = SaveFormat.Jwt},
		new SaveDetails{Path = Application.persistentDataPath + "/save3.json", Format = Debug.isDebugBuild ? SaveFormat.PlainText : SaveFormat.None},
	};

	static string Key() {
		return "SAVE_SIGNING_KEY_PLACEHOLDER";
	}

	public static void SaveToDisk() {
		JWT.JsonWebToken.JsonSerializer = new MiniJsonSerializer();

		var data = Selected.Serialize ();
		foreach(var save in _saves){
			if(save.Format == SaveFormat.Jwt){
				File.WriteAllText(save.Path,JWT.JsonWebToken.Encode(data,Key(),JWT.JwtHashAlgorithm.HS256));
			}
			else if(save.Format == SaveFormat.PlainText){
				File.WriteAllText(save.Path,JWT.JsonWebToken.JsonSerializer.Serialize(data));
			}
		}
	}

	public static void DeleteSaves(){
		foreach(var save in _saves){
			File.Delete(save.Path);
		}
	}

	public static void LoadFromDisk() {
		JWT.JsonWebToken.JsonSerializer = new MiniJsonSerializer();

		if(!string.IsNullOrEmpty(Launcher.Inst.OverrideLoadPath)){
			Selected = AttemptLoad(Launcher.Inst.OverrideLoadPath,SaveFormat.PlainText);
			if(Selected == null){
				throw new UnityException("unable to load from "+Launcher.Inst.OverrideLoadPath);
			}
		}
		else if (_saves.Any (s => File.Exists (s.Path))) {
			foreach(var save in _saves ){
				try{
					Selected = AttemptLoad(save.Path,save.Format);
					// A null result from an unknown format or unparsable text moves on to the next
					// slot. Exceptions, such as a failed signature check or a missing file, are
					// logged and also move on.
					if(Selected == null){
						Debug.LogWarning("Json parse failed");
					}else{
						break;
					}
				}catch(Exception e){
					Debug.LogError("Failed to load from "+save.Path+":  "+e);
				}
			}

			if(Selected == null){
				Debug.LogError("All saves are invalid.  Reverting to base team");
				InitializeWithBaseTeam();
			}

		}else{

			InitializeWithBaseTeam();
		}
	}

	static TeamData AttemptLoad(string path, SaveFormat format){

		var contents = File.ReadAllText (path);
		Dictionary<string, object> d = null;

		if (format == SaveFormat.Jwt) {
			d = JWT.JsonWebToken.DecodeToObject<Dictionary<string, object>> (contents, Key (), shouldVerify: true);
		} else if (format == SaveFormat.PlainText) {
			d = JWT.JsonWebToken.JsonSerializer.Deserialize <Dictionary<string, object>>(contents);
		}

		if (d == null) {
			return null; 
		}

		return TeamData.Deserialize (d);
	}

	public static void InitializeWithBaseTeam() {
		var newTeam = TeamData.CreateEmpty ();

		newTeam.AddPlayer (PlayerData.Create (newTeam, Character.RookieOL));
		newTeam.AllPlayers.Last ().PositionInFormation (FormationEnum.SingleBack_Seven, (int)FormationSingleBack_7.C);

		newTeam.AddPlayer (PlayerData.Create (newTeam, Character.RookieQB));
		newTeam.AllPlayers.Last ().PositionInFormation (FormationEnum.SingleBack_Seven, (int)FormationSingleBack_7.Qb);

		Selected = newTeam;
	}

}
