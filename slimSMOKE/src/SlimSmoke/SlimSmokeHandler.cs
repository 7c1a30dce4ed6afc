/*
 * Handles a hotkey press by working out new smoke, blur and highlight states for its
 * SlimSmokeProvider from their current values, the chosen VisualStateAction and the three Affects
 * flags, then writing all three back. LoadConfiguration reads XML child nodes: colour, opacity and
 * update interval go straight onto the provider, while the action and flags are kept on this
 * handler. SaveConfiguration writes only the action and the flags before deferring to the base
 * class. The colour helpers convert between Color and a name or #RRGGBB text, and the property
 * editor and help requests are routed to SlimSmokeProperties and the provider.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace AlneNex.SlimKeys.SlimSmoke
{
	internal class SlimSmokeHandler : HotKeyHandler, IWindowsFormsEditor, IHelpProvider
	{

		/// <summary>
		/// Defaults are Toggle with all three flags set, so until configured otherwise a press
		/// flips every state.
		/// </summary>
		private VisualStateAction m_action = VisualStateAction.Toggle;
		private bool m_affectsBlur = true;
		private bool m_affectsHighlight = true;
		private bool m_affectsSmoke = true;

		public SlimSmokeHandler( SlimSmokeProvider provider )
			: base( provider )
		{
		}


		/// <summary>
		/// Each setter stores the value and then calls an empty virtual hook, so a subclass can
		/// react after the field has changed.
		/// </summary>
		public VisualStateAction Action
		{
			get { return m_action; }
			set
			{
				m_action = value;
				OnActionChanged();
			}

		}
		protected virtual void OnActionChanged()
		{
		}

		public bool AffectsBlur
		{
			get { return m_affectsBlur; }
			set
			{
				m_affectsBlur = value;
				OnAffectsBlurChanged();
			}

		}
		protected virtual void OnAffectsBlurChanged()
		{
		}

		public bool AffectsHighlight
		{
			get { return m_affectsHighlight; }
			set
			{
				m_affectsHighlight = value;
				OnAffectsHighlightChanged();
			}

		}
		protected virtual void OnAffectsHighlightChanged()
		{
		}

		public bool AffectsSmoke
		{
			get { return m_affectsSmoke; }
			set
			{
				m_affectsSmoke = value;
				OnAffectsSmokeChanged();
			}

		}
		protected virtual void OnAffectsSmokeChanged()
		{
		}

		public override string Description
		{
			get
			{
				return Messages.ProviderDescription;
			}
		}

		/// <summary>
		/// Casts the base Provider with 'as'; every provider access in this class goes through this
		/// property.
		/// </summary>
		public SlimSmokeProvider MyProvider
		{
			get
			{
				return Provider as SlimSmokeProvider;
			}
		}

		public override bool LoadConfiguration( System.Xml.XmlNode parentNode )
		{
			XmlNode colorNode = parentNode.SelectSingleNode( "SmokeColor" );
			if ( colorNode != null )
			{
				Color clr = ColorValue( colorNode.InnerText );
				// ColorValue returns Color.Empty for text it cannot resolve, so a bad colour
				// leaves the provider's colour unchanged.
				if ( !clr.IsEmpty )
				{
					MyProvider.SmokeColor = clr;
				}
			}
			XmlNode opacityNode = parentNode.SelectSingleNode( "Opacity" );
			if ( null != opacityNode )
			{
				// The empty catch swallows any exception, whether from parsing or from the
				// provider setter, so the earlier value is kept.
				try
				{
					MyProvider.SmokeOpacity = XmlConvert.ToInt32( opacityNode.InnerText );
				}
				catch
				{
				}
			}
			XmlNode intervalNode = parentNode.SelectSingleNode( "UpdateInterval" );
			if ( intervalNode != null )
			{
				try
				{
					MyProvider.UpdateInterval = XmlConvert.ToInt32( intervalNode.InnerText );
				}
				catch
				{
				}
			}

			// A true value selects Enumerate. The Action node is read afterwards, so when both are
			// present Action wins.
			XmlNode toggleNode = parentNode.SelectSingleNode( "ToggleCombinaisons" );
			if ( toggleNode != null )
			{
				try
				{
					if ( XmlConvert.ToBoolean( toggleNode.InnerText ) )
					{
						Action = VisualStateAction.Enumerate;
					}
				}
				catch
				{
				}
			}

			XmlNode actionNode = parentNode.SelectSingleNode( "Action" );
			if ( actionNode != null )
			{
				try
				{
					// The integer is cast without a range check. A value matching no case in
					// OnHotKeyPressed writes the current states back unchanged.
					Action = ( VisualStateAction )XmlConvert.ToInt32( actionNode.InnerText );
				}
				catch
				{
				}
			}

			XmlNode affectssmokeNode = parentNode.SelectSingleNode( "AffectsSmoke" );
			if ( affectssmokeNode != null )
			{
				try
				{
					AffectsSmoke = XmlConvert.ToBoolean( affectssmokeNode.InnerText );
				}
				catch
				{
				}

			}
			XmlNode affectsblurNode = parentNode.SelectSingleNode( "AffectsBlur" );
			if ( affectsblurNode != null )
			{
				try
				{
					AffectsBlur = XmlConvert.ToBoolean( affectsblurNode.InnerText );
				}
				catch
				{
				}

			}

			XmlNode affectshighlightNode = parentNode.SelectSingleNode( "AffectsHighlight" );
			if ( affectshighlightNode != null )
			{
				try
				{
					AffectsHighlight = XmlConvert.ToBoolean( affectshighlightNode.InnerText );
				}
				catch
				{
				}

			}

			return base.LoadConfiguration( parentNode );
		}

		public override void SaveConfiguration( System.Xml.XmlWriter writer )
		{
			// The action is stored as its integer value, which matches how LoadConfiguration reads
			// it back.
			writer.WriteElementString( "Action", XmlConvert.ToString( ( int )Action ) );
			writer.WriteElementString( "AffectsSmoke", XmlConvert.ToString( AffectsSmoke ) );
			writer.WriteElementString( "AffectsBlur", XmlConvert.ToString( AffectsBlur ) );
			writer.WriteElementString( "AffectsHighlight", XmlConvert.ToString( AffectsHighlight ) );
			base.SaveConfiguration( writer );
		}

		public override void OnHotKeyPressed( object sender, HotKeyEventArgs args )
		{
			SlimSmokeProvider prov = MyProvider;

			bool smokeState = prov.Smoke;
			bool blurState = prov.Blur;
			bool highlightState = prov.Highlight;

			// Set turns affected states on, Unset turns them off and Toggle flips them, while
			// unaffected states keep their value. Example: Toggle with only AffectsBlur and states
			// (smoke on, blur off) gives (on, on).
			switch ( Action )
			{
				case VisualStateAction.Set:
					{
						smokeState = smokeState || AffectsSmoke;
						blurState = blurState || AffectsBlur;
						highlightState = highlightState || AffectsHighlight;
						break;
					}
				case VisualStateAction.Unset:
					{
						smokeState = smokeState && ( !AffectsSmoke );
						blurState = blurState && ( !AffectsBlur );
						highlightState = highlightState && ( !AffectsHighlight );
						break;
					}
				case VisualStateAction.Toggle:
					{
						smokeState = smokeState ^ AffectsSmoke;
						blurState = blurState ^ AffectsBlur;
						highlightState = highlightState ^ AffectsHighlight;
						break;
					}
				// Works like a binary counter over the affected states in the order smoke, blur,
				// highlight. Each state flips only if every earlier affected state was on before
				// its flip. From all off with all affected: (on,off,off), then (off,on,off), then
				// (on,on,off).
				case VisualStateAction.Enumerate:
					{
						// Starting at true means the first affected state always flips.
						bool toggleState = true;
						if ( AffectsSmoke )
						{
							toggleState = smokeState;
							smokeState = !smokeState;
						}
						if ( AffectsBlur )
						{
							if ( toggleState )
							{
								toggleState = blurState;
								blurState = !blurState;
							}
						}
						if ( AffectsHighlight )
						{
							if ( toggleState )
							{
								toggleState = highlightState;
								highlightState = !highlightState;
							}
						}

						break;
					}
			}

			// All three states are written even when unchanged.
			MyProvider.Smoke = smokeState;
			MyProvider.Blur = blurState;
			MyProvider.Highlight = highlightState;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region colorhelpers

		internal static string ColorName( Color color )
		{
			if ( color.IsNamedColor )
			{
				return color.Name;
			}
			else
			{
				// Unnamed colours become #RRGGBB, so alpha is dropped; 255,128,0 gives "#FF8000".
				return String.Format( "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B );
			}
		}


		internal static Color ColorValue( string name )
		{
			// Hex text sets alpha to 255. "#FF8000" parses to 0xFF8000, giving R=255, G=128, B=0.
			// If the parse fails, the name lookup below is tried.
			if ( name.StartsWith( "#" ) )
			{
				int value = 0;
				if ( Int32.TryParse( name.Substring( 1 ),
					System.Globalization.NumberStyles.HexNumber,
					System.Globalization.NumberFormatInfo.InvariantInfo,
					out value ) )
				{
					return Color.FromArgb( 255, ( value & 0xFF0000 ) >> 16, ( value & 0x00FF00 ) >> 8, ( value & 0x0000FF ) );
				}
			}

			Color col = Color.FromName( name );
			// Color.FromName gives zero alpha for unknown names, so they, and any named colour
			// that is not fully opaque, return Color.Empty.
			if ( col.A != 255 )
			{
				return Color.Empty;
			}

			return col;
		}
		#endregion colorhelpers

		#region IWindowsFormsEditor Member

		Control IWindowsFormsEditor.GetPropertyEditor()
		{
			return new SlimSmokeProperties( this );
		}

		/// <summary>
		/// Casts to SlimSmokeProperties, the control type that GetPropertyEditor creates.
		/// </summary>
		void IWindowsFormsEditor.ApplyPropertyEditor( Control propertyEditor )
		{
			( ( SlimSmokeProperties )propertyEditor ).ApplyChanges();
		}

		void IWindowsFormsEditor.CancelPropertyEditor( Control propertyEditor )
		{
			( ( SlimSmokeProperties )propertyEditor ).CancelChanges();
		}

		public bool ShowHelp( string context )
		{
			return MyProvider.ShowHelp( context );
		}

		#endregion
	}
}
