/*
 * Fills a title and description from the first two strings of the info array.
 */
using BelmeZa;
using TMPro;

public class ButtonLessPopupInfo : UIScreen
{
	public TextMeshProUGUI m_Title;

	public TextMeshProUGUI m_Desc;

	public override void InitInfos(object a_Infos)
	{
		object[] array = (object[])a_Infos;
		m_Title.text = (string)array[0];
		m_Desc.text = (string)array[1];
	}
}
