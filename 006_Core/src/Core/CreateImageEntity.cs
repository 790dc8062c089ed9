/*
 * Undoable editor action that builds an image entity sized to a sticker and scaled as given. Do
 * appends it to Data.Entities, and Undo removes it again.
 */
using System;
using Core;
using Core.Editor;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Graphics;
using Android.Util;
using Xamarin.Auth;
using Gartevia;

namespace Core
{
	public class CreateImageEntity : EditorAction
	{
		private ImageEntity _ImageEntity;
		public CreateImageEntity (LDSticker sticker, Vec2 position, float scale)
		{
			var w = sticker.Width;
			var h = sticker.Height;

			_ImageEntity = new ImageEntity(position, new Vec2(w, h), 0, sticker);
            _ImageEntity.Scale = scale;
		}
		public ImageEntity ImageEntity {
			get { return _ImageEntity; }
		}
		public override void Do (CanvasBaseView canvas)
		{
			Data.Entities.Add (_ImageEntity);
			// Undo removes by this recorded index, so Do must run first.
			EntityIndex = Data.Entities.LastIndexOf(_ImageEntity);
		}

		public override void Undo (CanvasBaseView canvas)
		{
			Data.Entities.RemoveAt(EntityIndex);
            // The selection is cleared because it may still point at the removed entity.
            canvas.ClearSelection();
		}
	}
}
