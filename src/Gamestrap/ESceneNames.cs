/*
 * Names three scenes, MainMenu, Levels and Gameplay, implicitly numbered 0 to 2.
 */
namespace Gamestrap
{
    public enum ESceneNames
    {
        MainMenu,
        Levels,
        Gameplay
    }
}
