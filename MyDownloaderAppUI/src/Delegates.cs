/*
 * Declares the handler signatures for button-click events and for setting rich text box text.
 */
using MyDownloader.App.UI;
namespace MyDownloader.App {
    
    
    public delegate void BtnClickEventHandler(object sender, BtnClickEventArgs e);
    
    public delegate void SetRichBoxTextEventHandler(object sender, SetRichBoxTextEventArgs e);
}
