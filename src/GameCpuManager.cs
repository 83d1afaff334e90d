/*
 * Lazily created single holder of the current CPU opponent; GetCpu creates the first one on demand
 * and NextCpu replaces it.
 */
using UnityEngine;

public class GameCpuManager{
	/// <summary>
    /// インスタンス
    /// </summary>
    private static GameCpuManager _instance;
    /// <summary>
    /// インスタンス取得
    /// </summary>
    public static GameCpuManager instance{
        get{
            if(_instance == null)
            {
                _instance = new GameCpuManager();
            }
            return _instance;
        }
    }

	GameCpuBase		cpu;
	int				index;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private GameCpuManager()
    {
    }

	public GameCpuBase GetCpu(){
		if(cpu == null){
            // 最初に対戦するCPにする
            NextCpu();
		}
		return cpu;
	}

	/// <summary>
	/// Alternates gender, starting with MAN, and passes a counter that rises on every call; once it
	/// runs past the name pool, Init picks a random name.
	/// </summary>
	public void NextCpu(){
		GameCpuBase.GenderType sex = GameCpuBase.GenderType.MAN;

		// 同じCPUを連続してやらなくする
		if(cpu != null){
			if(cpu.genderType == GameCpuBase.GenderType.MAN){
				sex = GameCpuBase.GenderType.WOMAN;
			}else{
				sex = GameCpuBase.GenderType.MAN;
			}
		}

		cpu = new GameCpuEasy();
		cpu.Init(sex, index++);
	}
}
