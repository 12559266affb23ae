/*
 * Draws a vertical strip of five image tabs and reports which one is clicked. Three dictionaries
 * map tab index 0–4 to rectangles: tabDic gives where each tab sits on the panel, imgDic and
 * backImgDic give source regions in the selected and unselected images. OnMouseMove records the
 * hovered index in btnIndex. A click rebuilds tabDic so the chosen tab is 34 pixels tall and the
 * rest 28, repaints, stores the index in oldBtnIndex and raises BtnClick. Drawing happens in
 * OnPaintBackground on a Graphics from CreateGraphics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace MyDownloader.App
{
	public class NewTabPanel :Panel
	{
		#region

        private StringFormat format = new StringFormat();
        private Dictionary<int, Rectangle> backImgDic = new Dictionary<int, Rectangle>();//背景图片Dic
        private Dictionary<int, Rectangle> tabDic = new Dictionary<int, Rectangle>();
        private Dictionary<int, Rectangle> imgDic = new Dictionary<int, Rectangle>(); 
   
        #endregion

		/// <summary>
		/// Image.FromFile throws when either skin file is missing, so construction fails without
		/// them. The initial tabDic is the layout for tab 0 selected, matching oldBtnIndex's
		/// default of 0.
		/// </summary>
		public NewTabPanel()
		{
            #region
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            imageAttrib = new ImageAttributes();
            imageAttrib.SetWrapMode(WrapMode.TileFlipY);

				backImage = Image.FromFile(Application.StartupPath + "/Skins/default/MyDownloader/tab/tab2_button_no.png");
				image = Image.FromFile(Application.StartupPath + "/Skins/default/MyDownloader/tab/tab2_button_yes.png");
            backImgDic.Add(0, new Rectangle(0, 0, 29, 28));
            backImgDic.Add(1, new Rectangle(0, 28, 29, 28));
            backImgDic.Add(2, new Rectangle(0, 56, 29, 28));
            backImgDic.Add(3, new Rectangle(0, 84, 29, 28));
            backImgDic.Add(4, new Rectangle(0, 112, 29, 28));

            tabDic.Add(0, new Rectangle(0, 40, 29, 34));
            tabDic.Add(1, new Rectangle(0, 74, 29, 28));
            tabDic.Add(2, new Rectangle(0, 102, 29, 28));
            tabDic.Add(3, new Rectangle(0, 130, 29, 28));
            tabDic.Add(4, new Rectangle(0, 158, 29, 28));

            imgDic.Add(0, new Rectangle(0, 0, 29, 34));
            imgDic.Add(1, new Rectangle(0, 34, 29, 34));
            imgDic.Add(2, new Rectangle(0, 68, 29, 34));
            imgDic.Add(3, new Rectangle(0, 102, 29, 34));
            imgDic.Add(4, new Rectangle(0, 136, 29, 34));
            #endregion
		}
		/// <summary>
		/// Empty and without a base call, so Paint event handlers attached to this panel are never
		/// raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			
			paintRectAndText();
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			location = e.Location;
			if (insideRect(tabDic[0]))
			{
				this.Cursor = Cursors.Hand;
				btnIndex = 0;
			}
			else if (insideRect(tabDic[1]))
			{
				this.Cursor = Cursors.Hand;
				btnIndex = 1;
			}
            else if (insideRect(tabDic[2]))
            {
                this.Cursor = Cursors.Hand;
                btnIndex = 2;
            }
            else if (insideRect(tabDic[3]))
            {
                this.Cursor = Cursors.Hand;
                btnIndex = 3;
            }
            else if (insideRect(tabDic[4]))
            {
                this.Cursor = Cursors.Hand;
                btnIndex = 4;
            }
			else
			{
				this.Cursor = Cursors.Default;
				btnIndex = -1;
			}
		}
		protected override void OnMouseLeave(EventArgs eventargs)
		{
			this.Cursor = Cursors.Default;
			btnIndex = -1;
		}
		#region
		public void paintRectAndText()
		{
			using (Graphics g = this.CreateGraphics())
			{
				// Stretches only the top 29×1 strip of backImage over the whole panel, sampled
				// with imageAttrib's TileFlipY wrap mode.
				g.DrawImage(backImage, new Rectangle(0, 0, this.Width, this.Height), 0, 0, 29, 1, GraphicsUnit.Pixel, imageAttrib);
                foreach (KeyValuePair<int, Rectangle> kvp in tabDic)
                {
                    // A height of 34 marks the selected tab, drawn from image via imgDic; 28-pixel
                    // tabs are drawn from backImage via backImgDic.
                    if (kvp.Value.Height == 34)
                    {
                        g.DrawImage(image, kvp.Value, imgDic[kvp.Key].Left, imgDic[kvp.Key].Top, imgDic[kvp.Key].Width,imgDic[kvp.Key].Height, GraphicsUnit.Pixel);

                    }
                    else
                    {
                        g.DrawImage(backImage, kvp.Value, backImgDic[kvp.Key].Left, backImgDic[kvp.Key].Top, backImgDic[kvp.Key].Width, backImgDic[kvp.Key].Height, GraphicsUnit.Pixel);
                    }           
                }
			}
		}
		/// <summary>
		/// Makes the hovered tab the selection and repaints, as OnClick does, but raises no
		/// BtnClick.
		/// </summary>
		public void picChange()
		{
			// Nothing changes when the hovered tab is already selected or either index is -1,
			// meaning no tab.
			if (btnIndex.Equals(oldBtnIndex)||oldBtnIndex==-1||btnIndex==-1)
			{
				return;
			}
			tabDic.Clear();
			try
			{
				int top = 40;
				// Tabs stack from y = 40 with no gaps. With btnIndex 2: tab 0 spans 40–68, tab 1
				// 68–96, tab 2 96–130, tab 3 130–158, tab 4 158–186.
				for (int i = 0; i < 5; i++)
				{
					Rectangle rect = new Rectangle(0, 0, 29, 0);
					if (i == btnIndex)
					{
						rect.Y = top;
                        rect.Height = 34;
                        top = top + 34;
					}
					else
					{
						rect.Y = top;
						rect.Height = 28;
						top = top + 28;
					}
                    
					tabDic.Add(i, rect);
				}
			    paintRectAndText();

				oldBtnIndex = btnIndex;
			}
			catch (Exception e)
			{ }

		}
		#endregion
		protected override void OnClick(EventArgs e)
		{
            // Clicks on the selected tab or outside every tab return here, so BtnClick is raised
            // only when the selection changes.
            if (btnIndex.Equals(oldBtnIndex) || oldBtnIndex == -1 || btnIndex == -1)
            {
                return;
            }
            tabDic.Clear();
            try
            {
                int top = 40;
                for (int i = 0; i < 5; i++)
                {
                    Rectangle rect = new Rectangle(0, 0, 29, 0);
                    if (i == btnIndex)
                    {
                        rect.Y = top;
                        rect.Height = 34;
                        top = top + 34;
                    }
                    else
                    {
                        rect.Y = top;
                        rect.Height = 28;
                        top = top + 28;
                    }

                    tabDic.Add(i, rect);
                }
                paintRectAndText();
                oldBtnIndex = btnIndex;
            }
            catch (Exception ex)
            {
            }
				try
				{
					// The index is passed as a string; any exception during the raise, including
					// one from a handler, is caught and ignored.
					BtnClick(this, new BtnClickEventArgs(btnIndex.ToString()));
				}
				catch (Exception ee)
				{ }
		}
        /// <summary>
        /// Raises BtnClick again for the current selection, without OnClick's try block, so handler
        /// exceptions propagate to the caller.
        /// </summary>
        public void reClick()
        {
                BtnClick(this, new BtnClickEventArgs(oldBtnIndex.ToString()));
        }
        /// <summary>
        /// Both edges are inclusive, so a point on a shared border such as y = 68 lies in two
        /// adjacent tabs; OnMouseMove tests in order 0 to 4 and picks the lower index.
        /// </summary>
        public bool insideRect(Rectangle rect)
		{
			if ((location.X >= rect.X && location.X <= rect.Right)
				&& (location.Y >= rect.Y && location.Y <= rect.Bottom))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Drops the top 6 pixels: (0, 40, 29, 34) becomes (0, 46, 29, 28).
		/// </summary>
		public Rectangle cutTop(Rectangle rect)
		{
			return new Rectangle(rect.Left, rect.Top + 6, rect.Width, rect.Height - 6);
		}
		public event BtnClickEventHandler BtnClick;
        private ImageAttributes imageAttrib;
        private Image backImage;
        private Image image;
        private Point location;//坐标值
        /// <summary>
        /// -1 while the pointer is outside every tab or has left the panel.
        /// </summary>
        public int btnIndex;//鼠标到的按钮标识
        public int oldBtnIndex;//点击图片的标识

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
