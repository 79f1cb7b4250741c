/*
 * Represents an inventory item drawn from the UI atlas. Its animation is one unnamed single frame,
 * named after AltImageName when that is set and after BaseName otherwise. The frame is rebuilt
 * whenever the atlas or AltImageName changes. Amount never goes below zero, and when AllowAmount
 * is set, reaching zero unparents the item.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public class InventoryObject : Thing25D
	{
		#region Constructors

		public InventoryObject( string name )
			: base( name )
		{
			Atlas = NWGame.UIAtlas;
			DisplayName = "InventoryObjects." + BaseName;
			PivotOrigin = RectanglePoint.Bottom;
			Scale = new Vector2( 0.8f );
		}

		#endregion

		#region Internal

		private int amount;
		private string altImageName = string.Empty;

		private string GetBaseNameCore()
		{
			if( !string.IsNullOrEmpty( AltImageName ) )
			{
				return AltImageName;
			}
			return BaseName;
		}

		private void InvalidateAnimation()
		{
			// Clearing first leaves exactly one animation, holding one frame with duration 1000.
			Animations.Clear();
			Animations.Add( String.Empty ).Frames.Add(
				GetBaseNameCore(),
				1000 );
		}

		protected override void OnAtlasChanged()
		{
			InvalidateAnimation();
		}

		#endregion

		#region Properties

		[TinyProperty( CodingContext.ThingDeclaration )]
		public bool AllowAmount { get; set; }

		[TinyProperty]
		public string AltImageName
		{
			get
			{
				return altImageName;
			}
			set
			{
				if( value != altImageName )
				{
					altImageName = value;
					InvalidateAnimation();
				}
			}
		}

		[PersistentProperty]
		[TinyProperty]
		public int Amount
		{
			get
			{
				return amount;
			}

			set
			{
				if( value != amount )
				{
					amount = value;

					// A negative value is stored as zero, so setting -3 leaves 0 and can trigger
					// the unparent below.
					if( amount < 0 )
					{
						amount = 0;
					}

					if( amount == 0 && AllowAmount )
					{
						Unparent();
					}
				}
			}
		}

		public virtual bool CanDisplayAmount
		{
			get
			{
				return Amount > 0;
			}
		}

		[PersistentProperty]
		[TinyProperty]
		public bool IsShaking { get; set; }


		[TinyProperty( CodingContext.ThingDeclaration )]
		public virtual Verb Verb
		{
			get
			{
				return Verb.UseWith;
			}
		}

		#endregion

		#region Methods

		public virtual string GetDisplayAmount()
		{
			if( !CanDisplayAmount )
			{
				// Returns null, not "0", so an Amount of 0 shows no count.
				return null;
			}
			return Amount.ToString( CultureInfo.InvariantCulture );
		}

		public AtlasImage GetImage( bool masked )
		{
			// An unmasked request appends a suffix, so "Key" becomes "Key-NoMask".
			return NWGame.UIAtlas.GetImage(
				GetBaseNameCore() + ( masked ? String.Empty : "-NoMask" ) );
		}

		#endregion
	}
}
