/*
 * Builds a row or column of tabs inside an NGUI grid by cloning a hidden template child named
 * tabBase once per name, and passes each toggle change to onClickTab together with that tab's
 * index. Init must run first: it finds the widget, the grid and the template, hides the template,
 * then calls SetTab. When m_computeGab is set, SetTab splits the widget's width or height evenly
 * among the tabs. It sizes each clone's widget or collider and its labels to that share, then sets
 * the grid's cell size before repositioning. GetValue and SetValue read and write toggle state by
 * the order in which the names were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UIComponent
{
    public class UITabControl : MonoBehaviour
    {
        /// <summary>
        /// Its width (horizontal grid) or height (vertical grid) is the total length shared among
        /// the tabs; SetTab skips the split when Init found no widget.
        /// </summary>
        UIWidget m_widget;
        UIGrid m_grid;

        /// <summary>
        /// Toggles in the order of the names passed to SetTab, so a list index matches the index
        /// sent to onClickTab and the index used by GetValue and SetValue.
        /// </summary>
        List<UIToggle> m_dicTabs;

        /// <summary>
        /// Tab 버튼이 주어진 사이즈를 초과하면 Tab 버튼 사이즈를 분배하여 출력되도록 설정
        /// </summary>
        public bool m_computeGab = false;

        /// <summary>
        /// Template cloned once per tab; Init hides it so that only the clones appear in the grid.
        /// </summary>
        GameObject baseTab;

        int m_selectIdx = 0;

        /// <summary>
        /// Tab 이 변경되었을 때 호출하는 함수
        /// </summary>
        public Action<UIToggle,int> onClickTab;
        
        public void Init( List<string> tabName)
        {
            Transform parent_trans = this.transform;

            m_widget = JalroRio.UITool.FindComponent<UIWidget>( parent_trans );
            m_grid = JalroRio.UITool.FindComponent<UIGrid>( parent_trans );

            baseTab = JalroRio.UITool.FindGameObject( m_grid, "tabBase" );
            baseTab.SetActive( false );
            
            SetTab( tabName );
        }

        /// <summary>
        /// Needs Init to have set m_grid and baseTab. Empties m_dicTabs before adding the new
        /// toggles, so indices always refer to the latest call.
        /// </summary>
        public void SetTab( List<string> tabName )
        {
            if( m_dicTabs == null )
                m_dicTabs = new List<UIToggle>();
            m_dicTabs.Clear();

            int tabSize = 0;
            int cellSize = 0;

            // Example: a horizontal width of 400 with three names gives 400 / 3 = 133.33, which
            // floors to cellSize 133; 133 is odd, so tabSize becomes 132. When m_computeGab is
            // off, there is no widget, there are no names, or the grid has another arrangement,
            // both sizes stay 0 and the tabs keep the template's size.
            if( m_computeGab &&
                m_widget != null &&
                tabName.Count > 0 )
            {
                // Tab 사이즈가 고정되어 있지 않고 Tab 갯수에 따라 변경되도록 설정

                if( m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                    cellSize = (int)Math.Floor( (m_widget.width / (float)tabName.Count) );
                else if( m_grid.arrangement == UIGrid.Arrangement.Vertical )
                    cellSize = (int)Math.Floor( (m_widget.height / (float)tabName.Count) );

                // 짝수가 될 수 있도록 처리
                if( cellSize % 2 != 0 )
                    tabSize = cellSize - 1;
                else
                    tabSize = cellSize;

            }


            for( int i=0;i<tabName.Count;++i )
            {
                GameObject tab = NGUITools.AddChild( m_grid.gameObject, baseTab );
                tab.SetActive( true );

                // A tabSize of 0 means no computed size, so the clone keeps the template's
                // dimensions. If the tab root has no widget, its BoxCollider is resized on the
                // arranged axis instead, and the other two axes are kept.
                if( tabSize != 0 )
                {
                    UIWidget widget = JalroRio.UITool.FindComponent<UIWidget>( tab );
                    if( widget != null )
                    {
                        if( m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                            widget.width = tabSize;
                        else if( m_grid.arrangement == UIGrid.Arrangement.Vertical )
                            widget.height = tabSize;

                    }
                    else
                    {
                        // Deactivate 에는 widget이 없고 collider만 있거나, collider도 없고 아예 없는 경우가 있다 
                        BoxCollider collider = JalroRio.UITool.FindComponent<BoxCollider>( tab );
                        if( collider != null )
                        {
                            if( m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                                collider.size = VVector3.GetVec3( tabSize, collider.size.y, collider.size.z );
                            else if( m_grid.arrangement == UIGrid.Arrangement.Vertical )
                                collider.size = VVector3.GetVec3( collider.size.x, tabSize, collider.size.z );
                        }
                    }
                }

                // The title can sit directly under the tab or under its Activate or Deactivate
                // child. Each label found gets the name, and in a horizontal layout with a
                // computed size it also gets overflowWidth = tabSize.
                UILabel nameLabel = JalroRio.UITool.FindComponent<UILabel>( tab, "lblTitle" );
                if( nameLabel != null )
                {
                    nameLabel.text = tabName[i];
                    if( tabSize != 0 &&
                        m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                        nameLabel.overflowWidth = tabSize;
                }

                nameLabel = JalroRio.UITool.FindComponent<UILabel>( tab, "Activate/lblTitle" );
                if( nameLabel != null )
                {
                    nameLabel.text = tabName[i];
                    if( tabSize != 0 &&
                        m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                        nameLabel.overflowWidth = tabSize;
                }

                nameLabel = JalroRio.UITool.FindComponent<UILabel>( tab, "Deactivate/lblTitle" );
                if( nameLabel != null )
                {
                    nameLabel.text = tabName[i];
                    if( tabSize != 0 &&
                        m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                        nameLabel.overflowWidth = tabSize;
                }

                // The template root must carry a UIToggle. Its onChange calls OnClickTab by method
                // name, with the toggle and the loop index bound as the two parameters.
                UIToggle toggle = tab.GetComponent<UIToggle>();
                EventDelegate d = new EventDelegate( this, "OnClickTab" );
                d.parameters[0] = new EventDelegate.Parameter( toggle );
                d.parameters[1] = new EventDelegate.Parameter( i );

                toggle.onChange.Add( d );

                m_dicTabs.Add( toggle );
            }

            // The grid cell uses cellSize rather than the evened tabSize, so an odd share leaves a
            // one-unit gap between tabs (133 versus 132 in the example above).
            if( cellSize != 0 )
            {
                if( m_grid.arrangement == UIGrid.Arrangement.Horizontal )
                    m_grid.cellWidth = cellSize;
                else if( m_grid.arrangement == UIGrid.Arrangement.Vertical )
                    m_grid.cellHeight = cellSize;
            }
            
            // Lays the clones out again after any cell size change.
            m_grid.Reposition();
        }

        void OnClickTab( UIToggle tab, int idx )
        {
            if( onClickTab != null )
            {
                onClickTab( tab, idx );
            }
        }

        /// <summary>
        /// An index at or past the tab count returns false instead of reading a toggle.
        /// </summary>
        public bool GetValue( int idx )
        {
            if( m_dicTabs.Count <= idx )
                return false;
            return m_dicTabs[idx].value;
        }

        /// <summary>
        /// An index at or past the tab count is ignored.
        /// </summary>
        public void SetValue( int idx, bool value )
        {
            if( m_dicTabs.Count > idx )
            {
                m_dicTabs[idx].value = value;
            }
        }
    }
}
