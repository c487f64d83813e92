/*
 * Wraps the gate master table, which is set as a whole and searched by id through
 * SimpleMasterData.
 */
using UnityEngine;

public class BarrierStageConfig : IConfig
{
	public enum eOpenType
	{
		NONE = 0,

		STAR,

		SAPPHIRE,

		COIN,
	}

	private SimpleMasterData<GateMasters> m_gate_masters;

	public BarrierStageConfig()
	{
		m_gate_masters = new SimpleMasterData<GateMasters>();
	}

	public void SetGateMasters(GateMasters[] _gate_masters)
	{
		m_gate_masters.Table = _gate_masters;
	}

	public GateMasters SearchBarrierInfo(int _id)
	{
		return m_gate_masters.SearchData(_id);
	}

	public void Unload()
	{
		m_gate_masters.Unload();
	}
}
