/*
 * Lays out ListBox items in columns that run left to right and scroll horizontally, with
 * virtualization. Items are split into groups at each Separator item; a group takes ceil(items /
 * itemsPerColumn) columns, and groups are spaced by separatorHorizontalSpace. MeasureOverride
 * rebuilds the groups and the extent from the owning ListBox. ArrangeOverride clamps the offset
 * and calls requestVisibleItems, which realizes containers for the visible range and recycles the
 * rest, and then places each realized child. File system entries are shown through pooled
 * FolderElement and FileElement wrappers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace WPFExplorer.CustomPanels
{
    public class MetroWrapPanel : AnimatedWrapPanel, IScrollInfo
    {
        //totalcols: Total amount of columns of the control
        private int totalcols;
        /// <summary>
        /// A run of items that begins with a Separator. startIndex is the separator's index in
        /// lb.Items, and the next itemsCount items belong to the group. posXstart and posXend hold
        /// its horizontal span and are recomputed on every requestVisibleItems call.
        /// </summary>
        public class Group
        {
            public string name;
            public int itemsCount;
            public int cols;
            public int posXstart;
            public int posXend;
            public int startIndex = -1;

            public Group(string name)
            {
                this.name = name;
            }

        }
        public List<Group> groups = new List<Group>();
       
        /// <summary>
        /// Rows per column. MeasureOverride sets it to the available height divided by itemHeight,
        /// at least 1, or to 3 in the mycomputer view.
        /// </summary>
        int itemsPerColumn = 1; //This is calculated based on the desired height

        /***
         * Indicadors de elements visibles
         * 
         * firstVisible [ 0 , totalitems )
         * lastVisible  [ 0 , totalitems ]
        */
        private int totalitems;
        /// <summary>
        /// Both are -1 until a range has been realized; init resets them, together with the offset,
        /// when the children are cleared.
        /// </summary>
        private int firstVisible, lastVisible;

        //Recycled elements
        private List<FolderElement> recycledFolderElement = new List<FolderElement>();
        /// <summary>
        /// Wrappers taken off recycled containers in cleanVirtualizedItems and handed out again,
        /// first entry first, by requestVisibleItems.
        /// </summary>
        private List<FileElement> recycledFileElement = new List<FileElement>();
        
        public MetroWrapPanel()
        {
             init();
        }


        //Fires if ClearChildren() is called
        protected override void OnClearChildren()
        {
            init();
            base.OnClearChildren();
        }



        private void init()
        {
            _HorizontalOffset = 0;
            firstVisible = -1;
            lastVisible = -1;
        }


        /// <summary>
        /// Horizontal gap between groups; MeasureOverride sets it to 40 in the mycomputer view and
        /// to 10 elsewhere.
        /// </summary>
        int separatorHorizontalSpace = 10;


        //Removes from control all the items that are not going to be painted based on Horizontal Offset
        protected void cleanVirtualizedItems(int firstVisible, int lastVisible)
        {

            // Walks the children from last to first, so removing one does not shift the children
            // still to be checked. A child's item index comes from the generator position (index,
            // 0).
            IRecyclingItemContainerGenerator g = ItemContainerGenerator as IRecyclingItemContainerGenerator;

            for (int index = InternalChildren.Count - 1; index >= 0; index--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(index, 0);
                int itemIndex = g.IndexFromGeneratorPosition(childGeneratorPos);

                // A child outside firstVisible..lastVisible (both inclusive here) gives its
                // FolderElement or FileElement content to the matching pool. Its container is then
                // recycled and removed from the panel; any other content stays on the container.
                if (itemIndex < firstVisible || itemIndex > lastVisible)
                {
                    ListBoxItem item = InternalChildren[index] as ListBoxItem;
                    if (item.Content is FolderElement)
                    {
                        this.recycledFolderElement.Add(item.Content as FolderElement);
                        item.Content = null;
                    }
                    else if (item.Content is FileElement)
                    {
                        this.recycledFileElement.Add(item.Content as FileElement);
                        item.Content = null;
                    }
                    g.Recycle(childGeneratorPos, 1);
                    RemoveInternalChildRange(index, 1);

                }
            }

        }


        //request Items that should be shown and hide not shown ones
        protected bool requestVisibleItems(int xstart, int xend)
        {
            // Returns true when the realized range already covers the needed one. Otherwise it
            // realizes the new range, recycles the rest, invalidates measure and returns false, so
            // ArrangeOverride skips placing children until the next pass. Returns false when there
            // is no generator.
            var g = ItemContainerGenerator;
            
            if (g == null)
            {
                return false;
            }

            int oldFirstVisible = firstVisible;
            int oldLastVisible = lastVisible;


            firstVisible = lastVisible = -1;


            // Rebuilds the group spans from x = 0: each column is itemWidth wide, and each group
            // is followed by the gap. For example, groups of 3 and 2 columns with itemWidth 200
            // and a gap of 10 span 0-600 and 610-1010.
            int posX = 0;
            for (int i = 0; i < groups.Count; i++)
            {
                Group gr = groups[i];
                gr.posXstart = posX;
                gr.posXend = posX + gr.cols * itemWidth;
                posX = gr.posXend + separatorHorizontalSpace;

                // firstVisible is set only once, from the first group that the viewport reaches.
                // E.g. xstart 450 in a group at 0 with itemWidth 200 gives column 2, so
                // firstVisible = startIndex + 2 * itemsPerColumn.
                if ((xstart <= gr.posXend && gr.posXstart <= xend))
                {
                    if (firstVisible == -1)
                    {
                        int posstart = xstart - gr.posXstart;
                        int visiblecol = posstart / itemWidth;
                        firstVisible = gr.startIndex + visiblecol * itemsPerColumn;
                                                
                    }
                   
                }

                // Every group that does not end left of xstart updates lastVisible, so the last
                // such group decides its value. With xend 1000 and a group starting at 0, endcol
                // is 5 + 2 = 7. For a group starting right of xend, the negative quotient is
                // raised to 1, giving 3 columns. The result is capped at totalitems.
                if (xstart <= gr.posXend)
                {
                    int posend = xend - gr.posXstart;
                    int endcol = Math.Max(posend / itemWidth, 1) + 2;
                    lastVisible = Math.Min(totalitems, gr.startIndex + endcol * itemsPerColumn);

                }


           }
           

            // If the new range lies inside the old one, the wider old range is kept and nothing is
            // generated. This lets the layout pass that follows a realization reach the arrange
            // step.
            if (oldFirstVisible <= firstVisible && oldLastVisible >= lastVisible)
            {                
                firstVisible = oldFirstVisible;
                lastVisible = oldLastVisible;             
                return true;
            }


            GeneratorPosition startPos = g.GeneratorPositionFromIndex(firstVisible);
            // An offset of 0 means the first item already has a child at Index; otherwise new
            // children go after Index.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;
            using (g.StartAt(startPos, GeneratorDirection.Forward, true))
            {

                // childIndex advances in step with itemIndex, so each container lands at its
                // item's place among the children; lastVisible is exclusive here.
                for (int itemIndex = firstVisible; itemIndex < lastVisible; ++itemIndex, ++childIndex)
                {
                    bool newlyRealized;

                    UIElement child = g.GenerateNext(out newlyRealized) as UIElement;
                    bool hasUIElement = false;
                    if (newlyRealized)
                    {
                        if (childIndex >= InternalChildren.Count)
                        {
                            AddInternalChild(child);
                        }
                        else
                        {
                            InsertInternalChild(childIndex, child);
                        }
                        g.PrepareItemContainer(child);
                        hasUIElement = true;
                    }
                    else
                    {
                        // A container that the generator hands back but that is not among the
                        // children, such as a recycled one, is inserted again without another
                        // PrepareItemContainer call.
                        if (!InternalChildren.Contains(child))
                        {
                            if (childIndex >= InternalChildren.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            hasUIElement = true;
                        }
                    }

                    if (hasUIElement)
                    {
                        ListBoxItem item = child as ListBoxItem;

                        
                        

                        // Content is set only on containers added in this pass. FSFolder and
                        // FSFile entries are wrapped in a pooled or new FolderElement or
                        // FileElement.
                        FileSystemEntry fse = lb.Items[itemIndex] as FileSystemEntry;

                        if (fse is FSFolder)
                        {
                            FolderElement folderElement = null;
                            if (this.recycledFolderElement.Count > 0)
                            {
                                folderElement = this.recycledFolderElement[0];
                                this.recycledFolderElement.RemoveAt(0);
                            }
                            else
                            {
                                folderElement = new FolderElement();
                            }
                            folderElement.Fsfolder = fse as FSFolder;                           
                            item.Content = folderElement;

                            if (!item.IsEnabled)
                            {
                                item.IsEnabled = true;
                            }
                        }
                        else if (fse is FSFile)
                        {
                            FileElement fileElement = null;
                            if (this.recycledFileElement.Count > 0)
                            {
                                fileElement = this.recycledFileElement[0];
                                this.recycledFileElement.RemoveAt(0);
                            }
                            else
                            {
                                fileElement = new FileElement();
                            }
                            fileElement.FsFile = fse as FSFile;
                            item.Content = fileElement;

                            if (!item.IsEnabled)  item.IsEnabled=true;
                        }
                        else
                        {
                            // Other items are shown as themselves. The exception is the
                            // empty-folder placeholder, a ListBoxItem that acts as its own
                            // container and already holds a TextBlock. Separators are disabled, so
                            // they cannot be selected.
                            if (!(item.Content is TextBlock))
                            {
                                item.Content = lb.Items[itemIndex];
                            }

                            if (item.Content is Separator)
                            {
                                item.IsEnabled = false;
                            }
                        }
                    }

                }



                

            }

            // Cleanup uses the new range, and InvalidateMeasure triggers another layout pass that
            // arranges the realized children.
            cleanVirtualizedItems(firstVisible, lastVisible);
            this.InvalidateMeasure();


            return false;
        }

        ListBox lb;

        /// <summary>
        /// measure step of layout update. Definition of MesureOverride() method is mandatory
        /// </summary>
        /// <param name="availableSize">size of control available for its drawing</param>
        /// <returns>Desired size</returns>
        protected override Size MeasureOverride(Size availableSize)
        {            
            // For example, a height of 650 with itemHeight 200 gives 3 rows; any height under
            // itemHeight still gives 1.
            itemsPerColumn = Math.Max(1, (int)availableSize.Height / itemHeight );

            if (MainWindow.instance.fs.CurrentPath == "mycomputer")
            {
                itemsPerColumn = 3;
                separatorHorizontalSpace = 40;
            }
            else
            {
                separatorHorizontalSpace = 10;
            }

            
            // The panel must sit in an ItemsPresenter inside a ListBox template; that ListBox's
            // Items are what the groups are built from.
            lb = (this.TemplatedParent as ItemsPresenter).TemplatedParent as ListBox;
            
            totalitems = lb.Items.Count;

            groups.Clear();

            Group currentGroup=null;
            // An empty list gets a disabled placeholder item carrying a message, so the view has
            // one item to show.
            if (0 == totalitems)
            {
                TextBlock t = new TextBlock();
                t.Text = "This folder is empty";
                t.FontSize = 24;
                t.Opacity = 0.5;
                t.Margin = new Thickness(0, 50, 0, 0);
                t.Foreground = new SolidColorBrush(Colors.White);
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = t;
                lbi.IsEnabled = false;
                lb.Items.Add(lbi);
                totalitems++;
                
            }
            // Group building adds every non-separator item to the current group, so a Separator is
            // inserted at the front when missing.
            if (!(lb.Items[0] is Separator))
            {
                Separator sep = new Separator();
                lb.Items.Insert(0, sep);
                totalitems++;
            }

            for (int i = 0; i < totalitems; i++)
            {
                if (lb.Items[i] is Separator)
                {

                    Separator item = lb.Items[i] as Separator;

                    currentGroup = new Group(item.header);
                    currentGroup.startIndex = i;
                    groups.Add(currentGroup);

                }
                else
                {
                    currentGroup.itemsCount++;
                }

            }

            totalcols = 0;
            for (int i = 0; i < groups.Count; i++)
            {
                Group gr = groups[i];
                // For example, 7 items in 3 rows give ceil(7/3) = 3 columns.
                gr.cols = (int)Math.Ceiling((double)gr.itemsCount / itemsPerColumn);
                totalcols += gr.cols;
            }


            foreach (ListBoxItem c in InternalChildren)
            {
                c.Measure(availableSize);
            }           
            
            // The extent width is all columns plus the gaps between groups: 1010 for the two
            // groups above. ScrollOwner is notified only when the extent or the viewport has
            // changed.
            Size extent = new Size(totalcols * itemWidth+(groups.Count-1)* separatorHorizontalSpace, itemsPerColumn * itemHeight);

            bool invalidateScrollInfo = false;

            if (extent != _extent)
            {
                _extent = extent;
                invalidateScrollInfo = true;
            }

            if (availableSize != _availableSize)
            {
                _availableSize = availableSize;
                invalidateScrollInfo = true;
            }

            if (invalidateScrollInfo)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
            
            // The panel asks for all of the offered space, whatever its content.
            return availableSize;
        }


        //arrange step of layout update. Definition of ArrangeOverride() method is mandatory
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Clamps the offset before using it, because the extent or the viewport may have
            // changed since the offset was set.
            doOffsetValidation();

            if (_availableSize != finalSize)
            {
                _availableSize = finalSize;
                ScrollOwner.InvalidateScrollInfo();
            }

            int visibleStartX = (int)this._HorizontalOffset;
            int visibleEndX = visibleStartX + (int)_availableSize.Width;

            if (!this.requestVisibleItems(visibleStartX, visibleEndX))
            {
                return _availableSize;
            }
            //Arrange items 
            int itemIndex = -1;
            int i = 0;
            int col = 0;
            int row = 0;

            foreach (ListBoxItem c in InternalChildren)
            {


                // A child's index in InternalChildren is also its generator position, which yields
                // its index in lb.Items.
                itemIndex = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));


                Group gr = null;
                // Finds the group whose range, from its separator through its last item, contains
                // the item.
                for (int j = 0; j < groups.Count; j++)
                {
                    gr = groups[j];
                    if (gr.startIndex <= itemIndex && itemIndex <= gr.startIndex + gr.itemsCount)
                    {
                        break;
                    }
                }
                // Index within the group, with the separator at -1. With 3 rows, startIndex + 5
                // gives 4, which is column 1, row 1. The separator lands in column 0, because
                // integer division truncates, and is then lifted above the first row by its own
                // height.
                itemIndex = itemIndex - gr.startIndex - 1;

                col = itemIndex / itemsPerColumn;
                row = itemIndex % itemsPerColumn;

                





                Size childSize = c.DesiredSize;
                double childWidth = childSize.Width;
                double childHeight = c.DesiredSize.Height;


                // Positions use each child's desired size and are shifted left by the scroll
                // offset; posXstart carries the gaps between groups.
                double posX = -_HorizontalOffset + gr.posXstart + childWidth * col;
                double posY = childHeight * row;

             
                if (c.Content is Separator)
                {
                    posY = childHeight * (-1);
                }

                AnimatedArrange(c, new Rect(posX, posY, childWidth, childHeight));
                

                i++;
            }
            
            // Returns the full content size rather than finalSize.
            Size panelSize = new Size(totalcols * itemWidth + (groups.Count - 1) * separatorHorizontalSpace, itemsPerColumn * itemHeight);
            base.ArrangeOverride(finalSize);

            return panelSize;
        }


        #region IScrollInfo Members

        protected bool _CanHorizontallyScroll;
        public bool CanHorizontallyScroll
        {
            get
            {
                return _CanHorizontallyScroll;
            }
            set
            {
                _CanHorizontallyScroll = value;
            }
        }

        protected bool _CanVerticallyScroll;
        public bool CanVerticallyScroll
        {
            get
            {
                return _CanVerticallyScroll;
            }
            set
            {
                _CanVerticallyScroll = value;
            }
        }



        public double ExtentHeight
        {
            get
            {
                return _extent.Height;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return _extent.Width;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return _HorizontalOffset;
            }
        }

        public void LineDown()
        {
            
        }

        /// <summary>
        /// Line and wheel steps move by 45 units. LineUp, LineDown, PageUp, PageDown and the
        /// horizontal wheel members do nothing.
        /// </summary>
        public void LineLeft()
        {
            SetHorizontalOffset(_HorizontalOffset - 45);
        }

        public void LineRight()
        {
            SetHorizontalOffset(_HorizontalOffset + 45);
        }

        public void LineUp()
        {
            
        }

        /// <summary>
        /// Returns the rectangle unchanged and never scrolls, so bringing a child into view does
        /// not move the panel.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void MouseWheelDown()
        {
            SetHorizontalOffset(_HorizontalOffset + 45);
        }

        public void MouseWheelLeft()
        {
          
        }

        public void MouseWheelRight()
        {
            
        }

        public void MouseWheelUp()
        {
            SetHorizontalOffset(_HorizontalOffset - 45);
        }

        public void PageDown()
        {
           
        }

        public void PageLeft()
        {
            // A page step is half the viewport width.
            SetHorizontalOffset(_HorizontalOffset - _availableSize.Width / 2);
        }

        public void PageRight()
        {
            SetHorizontalOffset(_HorizontalOffset + _availableSize.Width / 2);
        }

        public void PageUp()
        {
            
        }

        protected ScrollViewer _scrollOwner;
        public ScrollViewer ScrollOwner
        {
            get
            {
                return _scrollOwner;
            }
            set
            {
                _scrollOwner = value;
            }
        }

        protected void doOffsetValidation()
        {
            // Keeps the offset between 0 and extent minus viewport, and at 0 when everything fits.
            // For example, extent 1010, viewport 800 and offset 300 give 210.
            if ((this._HorizontalOffset + this._availableSize.Width) > this._extent.Width)
            {
                this._HorizontalOffset = this._extent.Width - this._availableSize.Width;
            }
            if ((this._HorizontalOffset) < 0 || this._extent.Width <= this._availableSize.Width)
            {
                this._HorizontalOffset = 0;
            }
        }

        

        public void SetHorizontalOffset(double offset)
        {
            // Sets animated and clamps the offset before notifying ScrollOwner and invalidating
            // the arrange.
            animated = true;
            this._HorizontalOffset = offset;
            doOffsetValidation();
            ScrollOwner.InvalidateScrollInfo();
            this.InvalidateArrange();
        }

        protected double _VerticalOffset;
        public void SetVerticalOffset(double offset)
        {
            // The value is only stored and reported back; layout never uses it.
            this._VerticalOffset = offset;
        }

        public double VerticalOffset
        {
            get
            {
                return this._VerticalOffset;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return _availableSize.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return _availableSize.Width;
            }
        }
        #endregion
    }

}
