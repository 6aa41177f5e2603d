/*
 * Shows an error dialog with the caption and version text passed in, plus a link that opens a
 * support page chosen by country code; the white panel draws its own bottom border line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Vector.CANalyzer.SupportProvider
{
  public partial class AssertionDialog : Form
  {
    private String mLink = "";

    public AssertionDialog(String caption, String version, Int32 countryCode)
    {
      InitializeComponent();

      Text = caption;
      mLblVersion.Text = version;

      // Country code 49 picks the first link; every other value, including the default of 1, picks
      // the second.
      if ( countryCode == 49 )
      {
        mLink = "http://kb.support.example/assert_coe_online_assistant_DE";
      }
      else
      {
        mLink = "http://kb.support.example/assert_coe_online_assistant_EN";
      }
    }    

    private void mBorderPanel_Paint(object sender, PaintEventArgs e)
    {
      try
      {
        Rectangle clipRect = e.ClipRectangle;
        // Only repaints that reach the panel's bottom edge draw the line, one pixel above that
        // edge.
        if ( clipRect.Bottom == mBorderPanel.ClientRectangle.Bottom )
        {
          e.Graphics.DrawLine(Pens.DarkGray,
                              new Point(e.ClipRectangle.Left, e.ClipRectangle.Bottom - 1),
                              new Point(e.ClipRectangle.Right, e.ClipRectangle.Bottom - 1));
        }
      }
      catch
      { }
    }

    private void mLinkLabelOnlineAssistant_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        // A failed launch is ignored, so the dialog stays open without a message.
        Process.Start(mLink);
      }
      catch
      { }
    }
  }
}
