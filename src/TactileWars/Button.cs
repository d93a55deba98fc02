/*
 * Base class for touch buttons. On Start a button enables itself, registers in UI.Instance's
 * screen or world list according to Type, and then calls StartInternal for subclass setup.
 * OnDestroy removes it from the same list. Subclasses put their action in Execute.
 */
using UnityEngine;

namespace TactileWars
{
    public class Button : MonoBehaviour
    {
        public enum ButtonType
        {
            World,
            Screen,
        }

        public Vector3		ButtonOffset;
        public bool			ExecuteAllSame;
        public int			Priority;
        public ButtonType	Type;
        private bool		m_enabled;
        public float		Radius		= 5f;

        public bool			Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled	= value;
            }
        }

        private void		Start()
        {
            // Enabled is forced true here, overwriting any value assigned before Start.
            m_enabled		= true;
            if (Type == ButtonType.Screen)
                UI.Instance.ScreenButtons.Add(this);
            else
                UI.Instance.WorldButtons.Add(this);

            StartInternal();
        }

        /// <summary>
        /// Type must not change after Start, or removal targets the other list and the button stays
        /// registered.
        /// </summary>
        private void		OnDestroy()
        {
            if (Type == ButtonType.Screen)
                UI.Instance.ScreenButtons.Remove(this);
            else
                UI.Instance.WorldButtons.Remove(this);
        }

        public virtual void	Execute()
        {
        }

        protected virtual void	StartInternal()
        {
        }
    }
}
