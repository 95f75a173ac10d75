/// <summary>
/// 游戏基本参数，修改后要保存
/// </summary>
public class GlobalConfig
{
	/// <summary>
	/// Saving and loading have empty bodies, so these values last only for this session.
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
	public void SaveConfig(){}
	public void LoadConfig(){}
}
