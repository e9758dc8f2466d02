/*
 * A purchase dialog that fills branding text 188 with a price and a currency. Its yes accepts the
 * career network before the base dialog's yes handling runs.
 */
using UnityEngine;

public class ElsatorDialogPurchase : ElsatorDialog
{
    public ElsatorDialogPurchase ()
    {

    }

    public ElsatorDialogPurchase (float u, float v, GameObject parent) : base (u, v, parent)
    {

    }

    public void open (System.Action on_next, System.Action on_cancel, string price, string currency)
    {
        this.on_next = on_next;
        this.on_cancel = on_cancel;

        // The callbacks are replaced on every call, but the panel is shown and its text filled
        // only when it is hidden, so reopening an open dialog keeps the old text.
        if (opened != null && !opened.activeSelf) {
            opened.SetActive (true);

            if (text != null) {
                text.text = ElsatorBranding.get_text (188).Replace ("{{purchase_price}} ", price)
                    .Replace ("{{purchase_currency}}", currency);
            }
        }
    }

    public override void on_yes ()
    {
        Core.get_instance ().cache_file_manager.accept_career_network ();

        base.on_yes ();
    }

    public override void on_no ()
    {
        base.on_no ();
    }
}
