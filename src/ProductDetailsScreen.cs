/*
 * Opens a small window with the product code from the given details. The constructor calls Show
 * itself, so creating the form displays it modelessly.
 */
using LicenseSpring;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleRegister
{
    /// <summary>Shows the product details that the licence server sent.</summary>
    internal class ProductDetailsScreen : Form
    {
        public ProductDetailsScreen(ProductDetails details)
        {
            Text = "Product details";
            ClientSize = new Size(300, 60);
            Controls.Add(new Label { Text = "Product code: " + details.ProductCode, AutoSize = true, Location = new Point(12, 20) });
            Show();
        }
    }
}
