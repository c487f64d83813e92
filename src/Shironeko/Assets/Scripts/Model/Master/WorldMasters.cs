using System.Collections;

/// <summary>
/// One row of the world master. The display name depends on the current language, and the button
/// position is built from the stored coordinates.
/// </summary>
public class WorldMasters : IIDHolder, IMaster<WorldMasters> {

	//	メンバ変数.
	private int m_id;								//	マスタID.
	private int m_world_no;							//	ワールド番号.
	private string m_world_name;					//	ワールド名.
	private string m_world_name_eng;				//	ワールド名（英語）.
	private StageConfig.eStageType m_type;			//	ステージタイプ.
	private int m_masters_id;						//	マスターID.
	/// <summary>
	/// These coordinates feed ButtonPosition, which builds a new IntVector2 on every access.
	/// </summary>
	private int m_x_coordinate;						//	表示 X座標.
	private int m_y_coordinate;						//	表示 Y座標.
	private int m_sns_contribute_flag;				//	SNS貢献度フラグ.
	private string m_description;					//	説明.
	
	#region プロパティ.
	/// <summary>
	/// IDを取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int Id{ get { return this.m_id; } }
	/// <summary>
	/// ワールド番号を取得.
	/// </summary>
	/// <value>The world no.</value>
	public int WorldNo{ get { return this.m_world_no; } }
	/// <summary>
	/// ワールド名を取得.
	/// </summary>
	/// <value>The name of the world.</value>
	public string WorldName { 
		get { 
			// The language is read on every access, so a language change applies without reloading
			// the master. Any language other than Japanese or English falls back to the Japanese
			// name.
			switch (AbstractManager<ApplicationManager>.GetInstance().Language) {
			case eLanguage.JAPANESE:
				return this.m_world_name; 
			case eLanguage.ENGLISH:
				return this.m_world_name_eng;
			default:
				return this.m_world_name; 
			}
		} 
	}
	/// <summary>
	/// ステージタイプを取得.
	/// </summary>
	/// <value>The type.</value>
	public StageConfig.eStageType Type { get { return this.m_type; } }
	/// <summary>
	/// マスターIDを取得.
	/// </summary>
	/// <value>The masters identifier.</value>
	public int MastersId { get { return this.m_masters_id; } }
	/// <summary>
	/// X座標を取得.
	/// </summary>
	/// <value>The x coordinate.</value>
	public int XCoordinate { get { return this.m_x_coordinate; } }
	/// <summary>
	/// Y座標を取得.
	/// </summary>
	/// <value>The y coordinate.</value>
	public int YCoordinate { get { return this.m_y_coordinate; } }
	/// <summary>
	/// ボタンの表示位置を取得.
	/// </summary>
	/// <value>The button position.</value>
	public IntVector2 ButtonPosition { get { return new IntVector2(this.m_x_coordinate, this.m_y_coordinate); } }
	/// <summary>
	/// SNS貢献度フラグを取得.
	/// </summary>
	/// <value>The sns contribute flag.</value>
	public int SnsContributeFlag { get { return this.m_sns_contribute_flag; } }
	/// <summary>
	/// 説明を取得.
	/// </summary>
	/// <value>The description.</value>
	public string Description { get { return this.m_description; } }
	#endregion

	/// <summary>
	/// マスタファイルパスを取得.
	/// </summary>
	/// <value>The file path.</value>
	public static string FilePath
	{
		get{ return "world"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static WorldMasters[] CovertToModel(IDictionary dict)
	{
		// The key "world_masters" must match the received data. The result keeps the list's order
		// and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "world_masters");
		int listCount = listData.Count; 
		WorldMasters[] ret = new WorldMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary worldMasters = listData[i] as IDictionary;
			WorldMasters worldData = new WorldMasters();
			worldData.m_id							= WWWReceivedBaseModel.GetInteger(worldMasters,"id");
			worldData.m_world_no					= WWWReceivedBaseModel.GetInteger(worldMasters,"world_no");
			worldData.m_world_name					= WWWReceivedBaseModel.GetString(worldMasters,"world_name");
			worldData.m_world_name_eng				= WWWReceivedBaseModel.GetString(worldMasters,"world_name_eng");
			// The stage type is an unchecked integer cast, so an unknown number stays as a raw
			// eStageType value.
			worldData.m_type						= (StageConfig.eStageType)WWWReceivedBaseModel.GetInteger(worldMasters,"type");
			worldData.m_masters_id					= WWWReceivedBaseModel.GetInteger(worldMasters,"masters_id");
			worldData.m_x_coordinate				= WWWReceivedBaseModel.GetInteger(worldMasters,"x_coordinate");
			worldData.m_y_coordinate				= WWWReceivedBaseModel.GetInteger(worldMasters,"y_coordinate");
			worldData.m_sns_contribute_flag			= WWWReceivedBaseModel.GetInteger(worldMasters,"sns_contribute_flag");
			worldData.m_description					= WWWReceivedBaseModel.GetString(worldMasters,"description");
			ret[i] = worldData;
		}
		return ret;
	}
}
