// Provisional: declared for the campaign files; the city issue fills it.
using System;

namespace TalnoNo
{
    /// <summary>
    /// A mode that takes the player's input in turn: a city unit or a world-map phase.
    /// </summary>
    [Serializable]
    public abstract class ControlMode
    {
        protected string name = string.Empty;
        protected string squadName = string.Empty;
        protected Goodie associatedGoodie;
        protected bool isAvailable = true;

        public string Name { get { return name; } }
        public string SquadName { get { return squadName; } }
        public Goodie AssociatedGoodie { get { return associatedGoodie; } }
        public bool IsAvailable { get { return isAvailable; } }

        public void SetSquadName(string value)
        {
            squadName = value;
        }

        public virtual void Activate(int playerIndex, GenericArgs e)
        {
        }

        public void UpdateBaseInput(float elapsedTime, bool isActive, InputManager inputManager, int cursorX, int cursorY, World world, int playerIndex)
        {
            UpdateInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        protected virtual void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
        }

        public virtual void Draw(float elapsedTime)
        {
        }

        public virtual void DrawLines()
        {
        }

        public virtual void Draw3D()
        {
        }

        public virtual void PositionMenuItems()
        {
        }
    }
}
