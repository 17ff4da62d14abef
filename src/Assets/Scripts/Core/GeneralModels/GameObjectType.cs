/*
 * Lists kinds of game objects; only Character is defined.
 */
namespace Assets.Scripts.Core.GeneralModels
{
    public enum GameObjectType
    {
        Character
    }
}
