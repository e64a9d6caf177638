/*
 * Save data written by GameController with BinaryFormatter: PlayerData holds lives, volumes, the
 * current level, the per-run GameStats and the PlayerStaticData that survives a restart.
 */
using System;
using UnityEngine;
using UniRx;

using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class PlayerStaticData
{
    public bool firstTime;
    public bool adsRemoved;
    public DateTime energyRechargeTime;

    public PlayerStaticData ()
    {
        firstTime = true;
        adsRemoved = false;
        // The recharge time starts one minute before construction.
        energyRechargeTime = DateTime.Now.AddMinutes(-1);
    }
}


[Serializable]
public class GameStats
{
    public ReactiveProperty<int> score;
    public ReactiveProperty<int> stars;

    /// <summary>
    /// starsTotal gains the level's stars on each win and deaths counts lost lives; ShowScore uses
    /// both.
    /// </summary>
    public int starsTotal;
    public int deaths;
    
    public GameStats()
    {
        score = new ReactiveProperty<int>(0);
        stars = new ReactiveProperty<int>(0);
    }
}

[Serializable]
public class PlayerData
{
    public PlayerStaticData persistent;
    public ReactiveProperty<bool> sound;
    public ReactiveProperty<float> musicVolume;
    public ReactiveProperty<float> sfxVolume;
    public ReactiveProperty<int> lives;
    
    public GameStats gameStats = new GameStats();
    public int lastLevelNum = 1;

    public PlayerData()
    {
        lives = new ReactiveProperty<int> (10);
        persistent = new PlayerStaticData();
        musicVolume = new ReactiveProperty<float>(0.75f);
        sfxVolume = new ReactiveProperty<float>(0.75f);
        sound = new ReactiveProperty<bool>();
        sound.Value = true;
    }

    /// <summary>
    /// Resets lives, level and volumes by replacing the ReactiveProperty objects, so old
    /// subscriptions stop seeing changes and must be remade; persistent and gameStats are kept.
    /// </summary>
    public void Clear()
    {
        lives = new ReactiveProperty<int> (10);
        lastLevelNum = 1;
        musicVolume = new ReactiveProperty<float>(0.75f);
        sfxVolume = new ReactiveProperty<float>(0.75f);
        sound = new ReactiveProperty<bool>();
        sound.Value = true;
    }
}
