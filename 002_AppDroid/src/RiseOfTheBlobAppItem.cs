/*
 * Describes a bundled game entry through overridden properties that return a fixed name, an
 * external package name and a packaged icon. It has no click override, so a tap uses the base
 * item's handling.
 */
using Android.Content;
using scg = global::System.Collections.Generic;
using Core;
using Gartevia;

using Java.Lang;

using Xamarin;
using Android.Content.PM;
using Core.Model;

namespace App.Droid
{
	public class RiseOfTheBlobAppItem : OmletDroidAppItem
	{
		public RiseOfTheBlobAppItem(Core.Model.AppItem item) : base (item){}

		public override string Name { get { return "Rise of the Blobs";} }
		public override string AndroidPackageName { get { return "com.robotinvader.turbo"; } }
		public override string IconBlobLinkString { get { return Core.PlatformUtils.GetAssetUrl ("Shared/RiseOfTheBlobsGame/icon_normal.png"); } }
		public override bool IsBundled
		{
			get { return true; }
		}
	}

}
