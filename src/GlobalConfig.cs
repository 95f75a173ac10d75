using UnityEngine;

/// <summary>
/// 游戏基本参数，修改后要保存
/// </summary>
public class GlobalConfig
{
	/// <summary>
	/// Saved to and loaded from PlayerPrefs by GlobalConfigController.
	/// </summary>
	public int controlType;
	public int resolutionLevel = 1;
	public int screenWidth = 1280;
}

/// <summary>
/// 全局参数类
/// </summary>
public class GlobalConfigController
{
	public GlobalConfig globalConfig=new GlobalConfig();
	/// <summary>
	/// Created eagerly, so GetInstance never returns null.
	/// </summary>
	private static GlobalConfigController instance=new GlobalConfigController();
	public static GlobalConfigController GetInstance(){
		return instance;
	}
	public void SaveConfig(){
		PlayerPrefs.SetInt("controlType", globalConfig.controlType);
		PlayerPrefs.SetInt("resolutionLevel", globalConfig.resolutionLevel);
		PlayerPrefs.SetInt("screenWidth", globalConfig.screenWidth);
		PlayerPrefs.Save();
	}
	public void LoadConfig(){
		// Nothing saved yet keeps the defaults.
		globalConfig.controlType = PlayerPrefs.GetInt("controlType", globalConfig.controlType);
		globalConfig.resolutionLevel = PlayerPrefs.GetInt("resolutionLevel", globalConfig.resolutionLevel);
		globalConfig.screenWidth = PlayerPrefs.GetInt("screenWidth", globalConfig.screenWidth);
	}
}
