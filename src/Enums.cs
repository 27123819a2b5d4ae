using UnityEngine;

//states that references all other states in the game, for easier access and communication
//across scripts
public enum TutorialState
{
    Introduction,
    Content,
    SummaryVerification,
    Success,
    Failure,
    NextStage,
    MainMenu
}

public enum MenuState
{
    idle,
    request_connect_server,
    request_start_server,
    request_main_menu,
    request_player_config,
    waiting
}

public enum MeterType
{
    Attention,
    Meditation
}

public enum Levels
{
    /// <summary>
    /// Explicit values start at 4, so any code casting these to int depends on them. Do not
    /// renumber.
    /// </summary>
    Tutorial = 4,
    TheTrainingGrounds = 5,
    ArenaPark = 6
}
