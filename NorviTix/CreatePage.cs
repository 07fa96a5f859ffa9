/*
 * A page that turns text typed into a table entry cell into a 200×200 QR code image each time the
 * button is clicked.
 */
using System;

using Acr.BarCodes;
using Xamarin.Forms;

namespace NorviTix
{
    public class CreatePage : ContentPage
    {
        public CreatePage()
        {
            var button = new Button
            {
                Text = "Create"
            };
            var imgCode = new Image();
            var txtBarcode = new EntryCell
            {
                Label = "Bar Code"
            };

            button.Clicked += (sender, e) =>
            {
                // Blank or whitespace-only input keeps whatever image is already shown.
                if (string.IsNullOrWhiteSpace(txtBarcode.Text))
                    return;
                // The configuration is built inside the stream factory. So the trimmed text is
                // read when the image source opens the stream, not at the moment of the click.
                imgCode.Source = ImageSource.FromStream(() =>
                    BarCodes.Instance.Create(new BarCodeCreateConfiguration
                    {
                        Format = BarCodeFormat.QrCode,
                        BarCode = txtBarcode.Text.Trim(),
                        Width = 200,
                        Height = 200
                    })
                );
            };

            // The entry cell can only be hosted in a TableView section, so it goes in a TableView
            // inside the stack.
            Content = new StackLayout
            {
                Children = 
                {
                    button,
                    imgCode,
                    new TableView(
                        new TableRoot 
                        {
                            new TableSection
                            {
                                txtBarcode
                            }
                        }
                    ) 
                }
            };
        }
    }
}
