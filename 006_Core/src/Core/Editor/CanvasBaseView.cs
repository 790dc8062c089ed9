/*
 * Drives a touch editor over a CanvasData. OnTouch turns touches into stroke drawing in Draw mode,
 * or into selecting, moving, rotating and scaling entities in Discrete mode. The public edit
 * methods wrap each change in an EditorAction and pass it to AddAction, which keeps Actions and
 * ActionIndex as the undo/redo history that Undo and Redo step through. Edits, history steps and
 * touch updates end in UpdateCanvas, which runs on the DispatchAdapter and notifies UpdateDelegate
 * subscribers. Image entities load in background tasks that invalidate the canvas as their blobs
 * arrive, and Dispose cancels pending loads and disposes cached entity data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Android.Views;
using Gartevia;

namespace Core.Editor{
	/// <summary>
	/// Platform-agnostic logic for the cross-platform editor
	/// </summary>
	public class CanvasBaseView : IDisposable
	{
		/// <summary>
		/// None takes no touch input, Discrete selects and transforms existing entities, and Draw
		/// adds one stroke per touch gesture.
		/// </summary>
		public enum EditMode{
			None,Discrete,Draw
		}
		
		public enum CanvasEventType {
			Unknown,Action,Undo,Redo,Movement
		}
		/// <summary>
		/// Reset is set when CanvasData is replaced; OnTouch sets Dirty and EventType, and
		/// AddAction, Undo and Redo set EditorAction with the matching EventType.
		/// </summary>
		public class CanvasUpdateEventArgs : EventArgs {
			public bool Reset {get;set;}
			public RectangleF? Dirty {set;private get;}
			public EditorAction EditorAction {set;private get;}
			public CanvasEventType EventType {set;private get;}
		}
		
		public delegate void CanvasUpdateHandler(Object o, CanvasUpdateEventArgs e);
		
		/// <summary>
		/// TouchState enum.
		/// Values : None, Up, Down, Move, Cancel
		/// </summary>
		public enum TouchState{
			None, Up, Down, Move, Cancel
		}
		
		private CanvasData _CanvasData;
		public Entity SelectedEntity;
		/// <summary>
		/// Edit history in the order applied; entries after ActionIndex are undone steps that Redo
		/// can replay until AddAction discards them.
		/// </summary>
		public List<EditorAction> Actions;
		/// <summary>
		/// Index in Actions of the last applied action; -1 when none is applied, which HasChanges
		/// reports as no changes.
		/// </summary>
		public int ActionIndex;
		/// <summary>
		/// Offset from the selected entity's Position to the touch point at pick time, so a drag
		/// keeps the grab point under the finger instead of snapping the entity's origin to it.
		/// </summary>
		private float _TouchOffsetX;
		private float _TouchOffsetY;
		/// <summary>
		/// Rotation and scale at the start of a rotate/scale drag, stored as the undo values of the
		/// RotateAndScale action.
		/// </summary>
		private float oldRotation;
		private float oldScale;
		private bool _RotateAndScaling;
		private bool _Moving;
		private bool _Deleting;
		/// <summary>
		/// Entity position at pick time, stored as the undo values of a Move action.
		/// </summary>
		private float originalPositionX;
		private float originalPositionY;
		/// <summary>
		/// Angle offset π/4 − OriginalRotation, set on each rotate-anchor Down and added to the
		/// drag vector's angle during Move.
		/// </summary>
		private float _AdjustRotation;
		/// <summary>
		/// Stroke being drawn between a Draw-mode Down and the following Up or Cancel; null
		/// otherwise.
		/// </summary>
		private StrokeEntity _ActiveDrawing;
		/// <summary>
		/// Bound to _CanvasDisposalSource's token, so loads started through StartNew that have not
		/// begun when Dispose cancels are skipped.
		/// </summary>
		private readonly System.Threading.Tasks.TaskFactory _ImageLoadTaskFactory;
		private readonly System.Threading.CancellationTokenSource _CanvasDisposalSource;
		public EditMode EditingMode;
		private CanvasUpdateHandler _UpdateDelegate;
		/// <summary>
		/// Color and brush size given to each new stroke on Draw-mode Down.
		/// </summary>
		public Vec4 ActiveColor = new Vec4(0f, 191f, 255f, 255f);
		public float ActiveSize = 20f;
		/// <summary>
		/// Padding added around the entity in dirty rectangles during Discrete-mode moves.
		/// </summary>
		public float MAX_ANCHOR_EXTENSION = 22f;
		/// <summary>
		/// _TouchDelta and _RotationVector are reused across Move events instead of being allocated
		/// per touch.
		/// </summary>
		private readonly Vec2 _TouchDelta = new Vec2();
		private readonly Vec2 _RotationVector = new Vec2();
		private readonly DispatchAdapter _DispatchAdapter = new DispatchAdapter();
		
		/// <summary>
		/// With longEdge &lt;= 0 the view takes the background image's own size; otherwise the size
		/// comes from GetScaledFrame. Setting CanvasData here starts image loads and requests a
		/// Reset update before Width and Height are assigned.
		/// </summary>
		public CanvasBaseView (CanvasData canvasData, int longEdge = 0, float screenScale = 1.0f)
		{
			this._CanvasDisposalSource = new System.Threading.CancellationTokenSource();
			_ImageLoadTaskFactory = new System.Threading.Tasks.TaskFactory(this._CanvasDisposalSource.Token);
			
			this.CanvasData = canvasData;
			
			SelectedEntity = null;
			
			_TouchOffsetX = _TouchOffsetY = 0;
			_RotateAndScaling = false;
			
			ActionIndex = -1;
			Actions = new System.Collections.Generic.List<EditorAction>();
			
			_Moving = false;
			
			var background = canvasData.BackgroundImage;
			if(longEdge <= 0) {
				this.Width = background.Width;
				this.Height = background.Height;
				longEdge = Math.Max(background.Width,background.Height);
			} else {
				var frame = GetScaledFrame(background, longEdge, screenScale);
				this.Width = (int)frame.Width;
				this.Height = (int)frame.Height;
			}
		}
		
		public CanvasData CanvasData {
			get { return _CanvasData; }
			// Replacing the data starts loading the background and each image entity, then
			// notifies subscribers with Reset set so they redraw everything.
			set {
				_CanvasData = value;
				this.LoadEntity(value.BackgroundImage);
				foreach(Entity entity in value.Entities){
					LoadEntity(entity);
				}

                CanvasUpdateEventArgs cb = new CanvasUpdateEventArgs();
                cb.Reset = true;
                UpdateCanvas(callback:cb);
			}
		}
		
		public int Width {get;private set;}
		public int Height {get;private set;}
		public StrokeEntity ActiveDrawing{
			get { return _ActiveDrawing; }
		}
		
		/// <summary>
		/// Subscription uses a compare-exchange loop: it combines or removes the handler against
		/// the value it read and retries if another thread replaced _UpdateDelegate in between, so
		/// concurrent subscribers don't overwrite each other.
		/// </summary>
		public event CanvasUpdateHandler UpdateDelegate {
			add {
				var initialValue = this._UpdateDelegate;
				CanvasUpdateHandler previous;
				do {
					previous = initialValue;
					var newValue = (CanvasUpdateHandler) Delegate.Combine(previous, value);
					initialValue = System.Threading.Interlocked.CompareExchange(ref this._UpdateDelegate, newValue, previous);
				} while (initialValue != previous);
			}
			remove {
				var initialValue = this._UpdateDelegate;
				CanvasUpdateHandler previous;
				do {
					previous = initialValue;
					var newValue = (CanvasUpdateHandler) Delegate.Remove(previous, value);
					initialValue = System.Threading.Interlocked.CompareExchange(ref this._UpdateDelegate, newValue, previous);
				} while (initialValue != previous);
			}
		}
		
		/// <summary>
		/// Runs the optional update and then the subscribers on the DispatchAdapter. The handler is
		/// read into a local inside the callback so a concurrent unsubscribe can't null it between
		/// the check and the call. A default args object is supplied when none is given.
		/// </summary>
		private void UpdateCanvas(Action update = null, CanvasUpdateEventArgs callback = null)
		{
			this._DispatchAdapter.Invoke(() =>
			{
				if (update != null)
					update();
				var handler = this._UpdateDelegate;
				if (handler != null)
				{
					if (callback == null)
						callback = new CanvasUpdateEventArgs();
					handler(this, callback);
				}
			});
		}

        public ImageEntity GetBackgroundImage() {
            return this.CanvasData.BackgroundImage;
        }

		/// <summary>
		/// Scales the image so its longer side equals longEdge, keeping the aspect ratio, then
		/// divides both sides by screenScale and truncates. Example: a 2000×1000 image with
		/// longEdge 1000 and screenScale 2 gives height 500 and a result of 500×250. Square images
		/// take the else branch and get longEdge on both sides.
		/// </summary>
		private RectangleF GetScaledFrame (ImageEntity img, int longEdge, float screenScale = 1f)
		{
			float width = img.Width;
			float height = img.Height;
			if (width > height)
			{
				height = (height * longEdge) / width;
				return new RectangleF(0, 0, (int)(longEdge / screenScale), (int)(height / screenScale));
			} else {
				width = (width * longEdge) / height;
				return new RectangleF(0, 0,(int)(width / screenScale),(int)(longEdge / screenScale));
			}
		}
		
		/// <summary>
		/// Determines whether the specified point is "selecting" the entity
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public bool PickEntity(float x, float y)
		{
		    // Outside Discrete mode the current selection is left as it is.
		    if (EditingMode != EditMode.Discrete)
		        return false;

			// Cleared first so a touch that hits nothing deselects.
			SelectedEntity = null;
			
			List<Entity> entities = CanvasData.Entities;
			// Since Z-order is from smaller index (lower layers) to higher 
			// index (upper layers). We check hit Enitity from top layer

			for (int i = entities.Count - 1; i >= 0; i-- ) {
				Entity entity = entities[i];
				
				if (entity.CheckHit(x, y)) {
					SelectedEntity = entity;
					
					// Saved for OnTouch Move and for the Move undo action.
					_TouchOffsetX = x - SelectedEntity.Position.X;
					_TouchOffsetY = y - SelectedEntity.Position.Y;
					
					originalPositionX = SelectedEntity.Position.X;
					originalPositionY = SelectedEntity.Position.Y;
					
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Handles one touch event and returns whether subscribers were notified. dirty is left as
		/// passed unless a branch computes a new area, and it goes out with the update.
		/// </summary>
		public bool OnTouch (float x, float y, TouchState state, ref RectangleF? dirty)
		{
            bool update = false;
            CanvasEventType eventType = CanvasEventType.Unknown;
            if(this.EditingMode == EditMode.Draw) {
                update = true;
			    // Cancel undoes the stroke that was added on Down and evicts it from the history.
			    // update is false because Undo already notifies subscribers.
			    if(state == TouchState.Cancel){
                    if(_ActiveDrawing != null) {
                        _ActiveDrawing = null;
                        this.Undo(evict: true);
                    }
                    update = false;
                }
                else if(state == TouchState.Down) {
                    // The stroke is added as a performed action at Down, so it is in the history
                    // and on the canvas from its first point.
                    _ActiveDrawing = new StrokeEntity(this.ActiveColor, this.ActiveSize);
					_ActiveDrawing.Points.Add(new Vec2(x,y));
					this.AddStrokeEntity(_ActiveDrawing);
					// Dirty square centered on the point with half-side BrushSize + 1; with brush
					// 20 at x = 100 it spans 79 to 121.
					dirty = new RectangleF(x - (_ActiveDrawing.BrushSize + 1), y - (_ActiveDrawing.BrushSize + 1), 2 * _ActiveDrawing.BrushSize + 2, 2 * _ActiveDrawing.BrushSize + 2);
                } else if(state == TouchState.Move) {
                    // Relies on a Down having set _ActiveDrawing. Dirty is the box around the
                    // previous point and the new one, padded by BrushSize + 1; from (10,10) to
                    // (30,5) with brush 20 it gives left -11, right 51, top -16 and bottom 31.
                    float left = Math.Min(_ActiveDrawing.Points[_ActiveDrawing.Points.Count - 1].X, x) - ( _ActiveDrawing.BrushSize + 1);
                    float right = Math.Max(_ActiveDrawing.Points[_ActiveDrawing.Points.Count - 1].X, x) + ( _ActiveDrawing.BrushSize + 1);
                    float top = Math.Min(_ActiveDrawing.Points[_ActiveDrawing.Points.Count - 1].Y, y) - ( _ActiveDrawing.BrushSize + 1);
                    float bottom = Math.Max(_ActiveDrawing.Points[_ActiveDrawing.Points.Count - 1].Y, y) + ( _ActiveDrawing.BrushSize + 1);
                    _ActiveDrawing.Points.Add(new Vec2(x,y));
                    dirty = new RectangleF(left, top, right - left, bottom - top);
                } else if (state == TouchState.Up) {
                    // The stroke stays in the history; only the reference to the active stroke is
                    // dropped.
                    _ActiveDrawing = null;
                }
            } else if (EditingMode == EditMode.Discrete) {

                if(state == TouchState.Down) {
                    this._RotateAndScaling = this._Moving = this._Deleting = false;
                    if (SelectedEntity != null) {
                        // A hit on the selected entity's rotate anchor starts rotate/scale. The
                        // start values are kept for undo, and the delta from the touch to the
                        // first corner lets Move track that corner rather than the finger.
                        if(SelectedEntity.CheckRotateAnchorHit(x, y)) {
                            update = true;
                            this._RotateAndScaling = true;
                            oldScale = SelectedEntity.Scale;
                            oldRotation = SelectedEntity.Rotation;
                            var corners = SelectedEntity.GetCorners();
                            _AdjustRotation = (float)(Math.PI/4) - SelectedEntity.OriginalRotation;
                            _TouchDelta.Set(corners[0].X - x, corners[0].Y - y);

                        }
                    }
                    if(!this._RotateAndScaling) {
                        var prevSelected = this.SelectedEntity != null;
                        var hit = PickEntity(x,y);
                        // Redraw when something is now selected, or when a previous selection was
                        // cleared by a miss.
                        update =  hit ? true : prevSelected;
                    }
                }
                // A Move with no selection changes nothing and sends no update.
                if(state == TouchState.Move && SelectedEntity != null) {
                    update = true;
                    eventType = CanvasEventType.Movement;
                    if(this._Deleting) {
                    }
                    else if(this._RotateAndScaling) {
                        // Vector from the entity's position to where the first corner would be
                        // under the current touch; its angle sets the rotation and its length sets
                        // the scale.
                        this._RotationVector.Set(x + _TouchDelta.X - SelectedEntity.Position.X,y + _TouchDelta.Y - SelectedEntity.Position.Y);
                        var rot = (float)(Math.Atan2(_RotationVector.Y,_RotationVector.X)) + _AdjustRotation;
                        // Normalizes the angle to [0, 2π], then snaps it to 0, π/2, π or 3π/2
                        // within 0.05 rad. For example, 1.55 is 0.021 from π/2 and becomes π/2,
                        // and 6.25 is within 0.05 of 2π and becomes 0.
                        while(rot < 0)
                            rot += 2 * (float)Math.PI;
                        while(rot > 2 * Math.PI)
                            rot -= 2 * (float)Math.PI;
                        if(rot <= 0.05f || 2*Math.PI - rot <= 0.05f) {
                            rot = 0;
                        }
                        else if(Math.Abs(Math.PI - rot) < 0.05f) {
                            rot = (float)Math.PI;
                        }
                        else if(Math.Abs(Math.PI/2 - rot) < 0.05f) {
                            rot = (float)Math.PI/2;
                        }
                        else if(Math.Abs(3 * Math.PI/2 - rot) < 0.05f) {
                            rot = 3 * (float)Math.PI/2;
                        }
                        SelectedEntity.Rotation = rot;
                        var maxScale = Math.Abs(SelectedEntity.Scale);
                        // Scale is the corner distance relative to OriginalSize. maxScale keeps
                        // the larger of the old and new scale so the dirty box covers both the
                        // previous and the new drawing.
                        SelectedEntity.Scale = _RotationVector.Length() / SelectedEntity.OriginalSize;
                        maxScale = Math.Max(maxScale,Math.Abs(SelectedEntity.Scale));
                        // Dirty is a square centered on Position with half-side maxExtent +
                        // MAX_ANCHOR_EXTENSION; for size 100×50 at scale 2, maxExtent is 141.6 and
                        // the half-side is 163.6.
                        var maxExtent = Math.Max(SelectedEntity.Size.X,SelectedEntity.Size.Y) * maxScale * 0.708f;
                        var minX = SelectedEntity.Position.X - maxExtent - MAX_ANCHOR_EXTENSION;
                        var maxX = SelectedEntity.Position.X + maxExtent + MAX_ANCHOR_EXTENSION;
                        var minY = SelectedEntity.Position.Y - maxExtent - MAX_ANCHOR_EXTENSION;
                        var maxY = SelectedEntity.Position.Y + maxExtent + MAX_ANCHOR_EXTENSION;
                        dirty = new RectangleF(minX,minY,maxX - minX,maxY - minY);
                    } else {
                        this._Moving = true;

                        // The pre-move box is recorded before Position changes. It is then joined
                        // with the post-move box and widened by maxExtent, so the dirty area
                        // covers both the old and the new position.
                        float dMinX,dMaxX,dMinY,dMaxY;
                        dMinX = SelectedEntity.Position.X - MAX_ANCHOR_EXTENSION;
                        dMaxX = SelectedEntity.Position.X + MAX_ANCHOR_EXTENSION;
                        dMinY = SelectedEntity.Position.Y - MAX_ANCHOR_EXTENSION;
                        dMaxY = SelectedEntity.Position.Y + MAX_ANCHOR_EXTENSION;

						// Touch minus the pick-time offset keeps the grab point under the finger.
						SelectedEntity.Position.X = x - _TouchOffsetX;
						SelectedEntity.Position.Y = y - _TouchOffsetY;
						SelectedEntity.Position.X = SelectedEntity.Position.X;
						SelectedEntity.Position.Y = SelectedEntity.Position.Y;

                        var maxExtent = Math.Max(SelectedEntity.Size.X,SelectedEntity.Size.Y) * Math.Abs(SelectedEntity.Scale) * 0.708f;
                        dMinX = Math.Min(dMinX,SelectedEntity.Position.X - MAX_ANCHOR_EXTENSION) - maxExtent;
                        dMaxX = Math.Max(dMaxX,SelectedEntity.Position.X + MAX_ANCHOR_EXTENSION) + maxExtent;
                        dMinY = Math.Min(dMinY,SelectedEntity.Position.Y - MAX_ANCHOR_EXTENSION) - maxExtent;
                        dMaxY = Math.Max(dMaxY,SelectedEntity.Position.Y + MAX_ANCHOR_EXTENSION) + maxExtent;
                        dirty = new RectangleF(dMinX,dMinY,dMaxX - dMinX,dMaxY - dMinY);
                    }
                }

                if(state == TouchState.Up) {
                    if(_Deleting && SelectedEntity != null){
                        update = true;
                        if(SelectedEntity.CheckDeleteAnchorHit(x,y)) {
                            DeleteSelectedEntity();
                        }
                    } else if(_RotateAndScaling) {
                        update = true;
                        // The entity already holds its final rotation and scale from the Move
                        // events, so the action is recorded without being performed again.
                        RotateAndScale rAS = new RotateAndScale();
                        rAS.originalScale = oldScale;
                        rAS.originalRotation = oldRotation;
                        rAS.newRotation = SelectedEntity.Rotation;
                        rAS.newScale = SelectedEntity.Scale;
                        rAS.EntityIndex = CanvasData.Entities.LastIndexOf(SelectedEntity);
                        AddAction(rAS, false);
                    } else if (_Moving) {
                        update = true;

                        // As with rotate/scale, the move has already been applied, so only its
                        // before and after positions are stored.
                        Move move = new Move();
                        move.newPositionX = SelectedEntity.Position.X;
                        move.newPositionY = SelectedEntity.Position.Y;
                        move.originalPositionX = originalPositionX;
                        move.originalPositionY = originalPositionY;
                        move.EntityIndex = CanvasData.Entities.LastIndexOf(SelectedEntity);
                        AddAction(move, false);
                    }
                }

            } else if (EditingMode == EditMode.None) {

            }

            // EventType stays Unknown except for a Discrete-mode Move, which reports Movement.
            if(update) {
                CanvasUpdateEventArgs cb = new CanvasUpdateEventArgs();
                cb.Dirty = dirty;
                cb.EventType = eventType;
                this.UpdateCanvas(callback:cb);
            }
            
			return update;
		}
		
		/// <summary>
		/// The image load starts before the action adds the entity, and the new entity becomes the
		/// selection.
		/// </summary>
		public void AddSticker(LDSticker sticker, Vec2 position, float scale) {
			CreateImageEntity cie = new CreateImageEntity(sticker, position, scale);
			LoadImageEntity(cie.ImageEntity);
			AddAction(cie, true);
			this.SelectedEntity = cie.Entity;
		}
		public void AddTextEntity(Vec2 position, float scale, Vec2 size, string text, string font, Vec4 color) {
			CreateTextEntity cte = new CreateTextEntity();
			cte.scale = scale;
			cte.position = position;
			cte.size = size;
			cte.text = text;
			cte.font = font;
			cte.color = color;
			AddAction(cte, true);
			// Selects the entity created when the action was performed.
			this.SelectedEntity = cte.Entity;
		}
		/// <summary>
		/// Returns false unless the selection is a TextEntity. Otherwise it builds a replacement
		/// entity: null text, font or color keep the current values, size is taken as given, and
		/// scale and rotation are copied. The action swaps the two entities and its entity becomes
		/// the selection.
		/// </summary>
		public bool UpdateSelectedTextEntity(Vec2 size, string text, string font, Vec4 color) {
			if(SelectedEntity is TextEntity) {
				TextEntity tSelected = (TextEntity)SelectedEntity;
				TextEntity target = new TextEntity(tSelected.Position, size, 0, text ?? tSelected.Text, font ?? tSelected.Font, color ?? tSelected.Color);
				target.Scale = tSelected.Scale;
				target.Rotation = tSelected.Rotation;

				UpdateTextEntity updateAction = new UpdateTextEntity(this, tSelected, target);
				AddAction(updateAction, true);
				SelectedEntity = updateAction.Entity;
				return true;
			}

			return false;
		}
		/// <summary>
		/// Recorded and performed at once, which makes the stroke part of the history.
		/// </summary>
		public void AddStrokeEntity(StrokeEntity stroke) {
			AddStrokeEntity ase = new AddStrokeEntity(stroke);
			AddAction(ase, true);
		}
		
		/// <summary>
		/// False when nothing is applied, including after every action has been undone.
		/// </summary>
		public bool HasChanges() {
			return ActionIndex != -1;	
		}

        public List<Entity> Entities() {
            return CanvasData.Entities;
        }

		public void ClearSelection()
		{
			SelectedEntity = null;
		}
		
		public string GetTopMemeText() {
			return CanvasData.MemeText == null ? null : this.CanvasData.MemeText.TopText;	
		}
		public string GetBottomMemeText() {
			return CanvasData.MemeText == null ? null : this.CanvasData.MemeText.BottomText;	
		}
		/// <summary>
		/// The current texts are captured as the undo values before the new ones are applied.
		/// </summary>
		public void SetMemeTexts(string topText, string bottomText) {
			MemeText memeActn = new MemeText();
			memeActn.oldTop = GetTopMemeText();
			memeActn.oldBottom = GetBottomMemeText();
			memeActn.newTop = topText;
			memeActn.newBottom = bottomText;
			
			AddAction(memeActn, true);
		}
		
		/// <summary>
		/// Both flips accept only an ImageEntity selection and return false otherwise.
		/// </summary>
		public bool FlipSelectedSticker() {
			if(SelectedEntity is ImageEntity) {
				Flip flp = new Flip(this, (ImageEntity)SelectedEntity);
				AddAction(flp, true);
				return true;
			}
			return false;
		}
		public bool FlipSelectedStickerHorizontal() {
			if(SelectedEntity is ImageEntity) {
				FlipHorizontal flp = new FlipHorizontal(this, (ImageEntity)SelectedEntity);
				AddAction(flp, true);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Layer changes need a selection and at least two entities; the action receives the
		/// selection's current index.
		/// </summary>
		public bool BringEntityToFront() {
			if(SelectedEntity != null && CanvasData.Entities.Count > 1) {
				int index = CanvasData.Entities.IndexOf(SelectedEntity);

				EditorAction action = new BringToFront(index);
				AddAction(action, true);
				return true;
			}
			return false;
		}
		public bool MoveEntityUp() {
			if(SelectedEntity != null && CanvasData.Entities.Count > 1) {
				int index = CanvasData.Entities.IndexOf(SelectedEntity);
				
				MoveLayerUp action = new MoveLayerUp(this, index);
				AddAction(action, true);
				return true;
			}
			return false;
		}
		public bool MoveEntityDown() {
			if(SelectedEntity != null && CanvasData.Entities.Count > 1) {
				int index = CanvasData.Entities.IndexOf(SelectedEntity);
				
				MoveLayerDown action = new MoveLayerDown(this, index);
				AddAction(action, true);
				return true;
			}
			return false;
		}
		public bool DeleteSelectedEntity() {
			if(SelectedEntity != null) {
				DeleteEntity action = new DeleteEntity(this, SelectedEntity);
				AddAction(action,true);
				this.SelectedEntity = null;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Adding an action drops every undone action. With ActionIndex -1 the whole list is
		/// cleared; otherwise entries after ActionIndex are removed. For example, with 5 actions
		/// and index 2, entries 3 and 4 are removed and the new action lands at 3. performAction is
		/// false when the caller has already applied the change.
		/// </summary>
		private void AddAction(EditorAction action, bool performAction) {
			if(ActionIndex == -1) {
				Actions.Clear();
			} else {
				if(ActionIndex >= 0 && ActionIndex < Actions.Count - 1) {
					Actions.RemoveRange(ActionIndex + 1, Actions.Count - ActionIndex - 1);
				}
			}

			// Each action receives the current CanvasData before it runs.
			action.Data = this.CanvasData;

			Actions.Add(action);
			ActionIndex++;
			
			if (performAction)
				action.Do(this);

			CanvasUpdateEventArgs cb = new CanvasUpdateEventArgs();
			cb.EditorAction = action;
			cb.EventType = CanvasEventType.Action;
			UpdateCanvas(callback:cb);
		}
		/// <summary>
		/// Returns null when nothing is applied. evict removes the last list entry so Redo can't
		/// replay it; the Draw-mode cancel path uses this right after adding its stroke.
		/// </summary>
		public EditorAction Undo(bool evict = false) {
			if(ActionIndex == -1)
				return null;
			var action = Actions[ActionIndex];
			action.Undo(this);
			ActionIndex--;
			
			if (evict)
				Actions.RemoveAt(Actions.Count - 1);

			CanvasUpdateEventArgs cb = new CanvasUpdateEventArgs();
			cb.EditorAction = action;
			cb.EventType = CanvasEventType.Undo;
			UpdateCanvas(callback:cb);
			return action;
		}
		/// <summary>
		/// Replays the action just past ActionIndex; returns null when no undone action remains.
		/// </summary>
		public EditorAction Redo() {
				if(Actions.Count > 0 && ActionIndex < Actions.Count - 1) {
					ActionIndex++;
					var action = Actions[ActionIndex];
					action.Do(this);
					
					CanvasUpdateEventArgs cb = new CanvasUpdateEventArgs();
					cb.EditorAction = action;
					cb.EventType = CanvasEventType.Redo;
					UpdateCanvas(callback:cb);
					return action;
				}
			return null;
		}
		
		/// <summary>
		/// Only image entities are loaded here.
		/// </summary>
		private void LoadEntity(Entity entity) {
			if(entity.Type == Entity.EntityType.Image) {
				LoadImageEntity((ImageEntity)entity);
			}
		}

		private void LoadImageEntity(ImageEntity entity) {
			// Ensures a thumbnail first, fetching it by ThumbnailHash when no local image exists.
			// Only if that step completes does it fetch the full-size blob. Each fetch is followed
			// by invalidating the entity through UpdateCanvas so subscribers redraw.
			var didLoad = this._ImageLoadTaskFactory.StartNew(() => {
				var localPath = entity.BestAvailableImage(blockForThumbnail: true);
				
				if (localPath == null && entity.ThumbnailHash != null) {
					AppSupport.Shared.GetBlobPath(null,entity.ThumbnailHash,true).Wait();
					this.UpdateCanvas(entity.Invalidate);
				}
			}).ContinueWith((t) => {
				var hash = entity.FullsizeHash;
				if (hash != null) {
					AppSupport.Shared.GetBlobPath(null,entity.FullsizeHash,true).Wait();
					this.UpdateCanvas(entity.Invalidate);
				}
			},System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
			
			didLoad.IgnoreExceptions();
		}
		
		#region Object Impl
		/// <summary>
		/// Cancels loads that have not started, then disposes the cached data of the background and
		/// of each entity.
		/// </summary>
		public void Dispose()
		{
			this._CanvasDisposalSource.Cancel();

            ImageEntity background = GetBackgroundImage();
			if (background != null && background.CachedEntity != null)
				background.CachedEntity.Dispose();
			foreach (var i in Entities()) {
				var ent = i.CachedEntity;
				if (ent != null)
					ent.Dispose();
			}
		}
		#endregion Object Impl
		
	}
}
